/*
 * Menu states show their state object on entry and hide it on exit. While one is current, pressing
 * B requests a transition back unless BackOnB is false.
 */
using UnityEngine;

namespace GameManagement
{
	public abstract class MenuGameState : GameState
	{
		protected abstract GameObject StateObject { get; }
		protected virtual bool BackOnB => true;

		public override void OnEnter(GameState lastState)
		{
			StateObject.SetActive(true);
		}

		public override void OnExit(GameState nextState)
		{
			StateObject.SetActive(false);
		}

		public override void OnUpdate()
		{
			if (BackOnB && PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.B))
			{
				RequestTransitionBack();
			}
		}
	}
}
