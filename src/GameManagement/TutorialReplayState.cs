/*
 * Loads the tutorial replay scene additively behind the loading screen and shows the tutorial flow
 * object once the load finishes; exiting hides the object and unloads the scene.
 */
using UnityEngine;

namespace GameManagement
{
	public class TutorialReplayState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.TutorialFlowObject;

		public override void OnEnter(GameState lastState)
		{
			StateMachine.StartLoading();
			LevelManager.Instance.LoadSceneAdditive(StateMachine.TutorialReplayScene, () =>
			{
				// If the state was left before the load finished, the new scene is unloaded
				// instead of shown; the loading screen stops either way.
				if (IsCurrentState)
				{
					base.OnEnter(lastState);
				}
				else
				{
					LevelManager.Instance.UnloadAdditiveScene(true);
				}
				StateMachine.StopLoading();
			});
		}

		public override void OnExit(GameState nextState)
		{
			base.OnExit(nextState);
			LevelManager.Instance.UnloadAdditiveScene(true);
		}
	}
}
