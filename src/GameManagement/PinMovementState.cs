/*
 * Menu state that shows the state machine's pin object.
 */
using UnityEngine;

namespace GameManagement
{
	public class PinMovementState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.PinObject;
	}
}
