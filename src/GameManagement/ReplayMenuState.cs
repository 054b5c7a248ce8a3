/*
 * Menu state that shows the state machine's replay menu object.
 */
using UnityEngine;

namespace GameManagement
{
	public class ReplayMenuState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.ReplayMenuObject;
	}
}
