/*
 * Menu state for the map editor object, where B does not go back.
 */
using UnityEngine;

namespace GameManagement
{
	public class MapEditorGameState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.MapEditorObject;
		protected override bool BackOnB => false;
	}
}
