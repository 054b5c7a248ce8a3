/*
 * Menu state that shows the state machine's level selection object.
 */
using UnityEngine;

namespace GameManagement
{
	public class LevelSelectionState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.LevelSelectionObject;
	}
}
