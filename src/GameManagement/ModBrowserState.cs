/*
 * Menu state that shows the state machine's mod browser object.
 */
using UnityEngine;

namespace GameManagement
{
	public class ModBrowserState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.ModBrowserObject;
	}
}
