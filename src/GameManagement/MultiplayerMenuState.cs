/*
 * Menu state that shows the state machine's multiplayer menu object.
 */
using UnityEngine;

namespace GameManagement
{
	public class MultiplayerMenuState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.MultiplayerMenuObject;
	}
}
