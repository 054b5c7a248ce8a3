/*
 * Menu state for the replay object, where B does not go back.
 */
using UnityEngine;

namespace GameManagement
{
	public class ReplayState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.ReplayObject;
		protected override bool BackOnB => false;
	}
}
