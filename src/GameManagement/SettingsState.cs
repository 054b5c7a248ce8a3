/*
 * Menu state that shows the state machine's settings object.
 */
using UnityEngine;

namespace GameManagement
{
	public class SettingsState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.SettingsObject;
	}
}
