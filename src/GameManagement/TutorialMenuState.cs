/*
 * Menu state that shows the state machine's tutorial menu object.
 */
using UnityEngine;

namespace GameManagement
{
	public class TutorialMenuState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.TutorialMenuObject;
	}
}
