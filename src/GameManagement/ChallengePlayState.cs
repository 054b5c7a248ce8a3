/*
 * Runs a challenge attempt as a gameplay state. Entering without a current challenge logs an error
 * and asks the state machine to go back; otherwise gameplay is enabled and the challenge play UI
 * shown. Pressing Start moves to ChallengeSummaryState.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleProgressBar;

namespace GameManagement
{
	public class ChallengePlayState : GameState
	{
		public override bool ShouldRecordReplay() => true;
		public override bool IsGameplay() => true;

		public override bool AllowChat() => true;

		public override void OnEnter(GameState prevState)
		{
			// Rejects entry when no challenge is set. The request back is made from inside
			// OnEnter, so it starts a further transition before this one has finished.
			if (ChallengeManager.Instance.currentChallenge == null)
			{
				Debug.LogError("Can't enter ChallengePlayState, currentChallenge is null!!");
				GameStateMachine.Instance.RequestPreviousState();
				return;
			}
			
			PlayerController.Instance.EnableGameplay();
			ChallengeDatabase.Instance.UnloadUnusedAssets();
			GameStateMachine.Instance.SemiTransparentLayer.SetActive(false);
			ChallengeManager.Instance.previewController.gameObject.SetActive(false);

			GameStateMachine.Instance.ChallengePlayObject.SetActive(true);
		}
		
		public override void OnExit(GameState nextState)
		{
			// The challenge keeps running into the summary state, and ChallengeSummaryState.OnExit
			// stops it later unless play resumes here. Any other next state ends it now.
			if(nextState is ChallengeSummaryState == false)
			{
				ChallengeManager.Instance.StopChallenge();
			}

			GameStateMachine.Instance.ChallengePlayObject.SetActive(false);
			PlayerController.Instance.DisableGameplay();
			UISounds.Instance.PlayOneShotSelectMajor();
		}

		public override void OnUpdate()
		{
			if (PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.Start))
			{
				RequestTransitionTo(typeof(ChallengeSummaryState));
			}
		}
	}
}
