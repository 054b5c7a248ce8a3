/*
 * Entering gameplay sets the time scale to 1, hides the pause layer, shows the play object and
 * enables gameplay; exiting disables gameplay, and Start moves to PauseState. This state clears
 * the nav stack on entry, allows chat and records replays.
 */
using UnityEngine;

namespace GameManagement
{
	public class PlayState : GameState
	{
		public override bool ClearNavStackOnEnter => true;
		public override bool AllowChat() => true;
		public override bool ShouldRecordReplay() => true;

		public override void OnEnter(GameState lastState)
		{
			Time.timeScale = 1f;
			StateMachine.SemiTransparentLayer.SetActive(false);
			StateMachine.PlayObject.SetActive(true);
			PlayerController.Instance.EnableGameplay();
			// When the player's state machine is in the tutorial state on entry, the player is
			// respawned.
			if (PlayerController.Instance.playerSM?.CurrentState is PlayerState_Tutorial)
			{
				PlayerController.Instance.respawn.DoRespawn();
			}
		}

		public override void OnExit(GameState nextState)
		{
			PlayerController.Instance.DisableGameplay();
		}

		public override void OnUpdate()
		{
			if (PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.Start))
			{
				RequestTransitionTo(typeof(PauseState));
			}
		}
	}
}
