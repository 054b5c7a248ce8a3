/*
 * Pausing shows the pause object and the semi-transparent layer and sets the time scale to 0.
 * Start goes back, and otherwise B goes back as in other menus. Exiting hides the layer but leaves
 * the time scale to the next state; PlayState sets it back to 1.
 */
using UnityEngine;

namespace GameManagement
{
	public class PauseState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.PauseObject;

		public override void OnEnter(GameState lastState)
		{
			base.OnEnter(lastState);
			StateMachine.SemiTransparentLayer.SetActive(true);
			Time.timeScale = 0f;
		}

		public override void OnExit(GameState nextState)
		{
			base.OnExit(nextState);
			StateMachine.SemiTransparentLayer.SetActive(false);
		}

		public override void OnUpdate()
		{
			if (PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.Start))
			{
				RequestTransitionBack();
				// Returning here keeps B from also being handled in the same frame.
				return;
			}
			base.OnUpdate();
		}
	}
}
