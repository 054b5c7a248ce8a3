/*
 * Shows the challenge results screen with the trick display cleared and time at normal speed. On
 * exit the challenge is stopped unless play resumes in ChallengePlayState, and the challenge
 * preview object is shown again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameManagement
{
	public class ChallengeSummaryState : GameState
	{
		public override void OnEnter(GameState prevState)
		{
			PlayerController.Instance.tricksUI.Clear();
			GameStateMachine.Instance.PlayObject.SetActive(false);
			Time.timeScale = 1f;
			GameStateMachine.Instance.ChallengeSummaryObject.SetActive(true);
		}
		
		public override void OnExit(GameState nextState)
		{
            if (nextState is ChallengePlayState == false)
            {
				ChallengeManager.Instance.StopChallenge();
			}

			ChallengeManager.Instance.previewController.gameObject.SetActive(true);
			GameStateMachine.Instance.ChallengeSummaryObject.SetActive(false);
		}
	}
}
