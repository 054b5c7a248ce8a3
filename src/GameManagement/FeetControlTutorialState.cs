/*
 * Runs the foot-control tutorial in a scene loaded additively. Entry enables the puppet master in
 * menu mode, shows the tutorial UI, unfreezes the controller UI, blocks setting spawn points and
 * hides notifications before the load starts. The load callback then sets time to normal speed,
 * places the player at the tutorial spawn and swaps in the tutorial's controller UI. Exit undoes
 * these steps under a loading screen.
 */
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.UI;
using BFS.ConsoleManagers;

namespace GameManagement
{
	public class FeetControlTutorialState : GameState
	{
		/// <summary>
		/// Holds the controller UI that was active on entry, so OnExit can put it back.
		/// </summary>
		TutorialControllerUI previousControllerUI;

		public override void OnEnter(GameState prevState)
        {
			PlayerController.Instance.EnablePuppetMaster(inMenu: true);

			GameStateMachine.Instance.FeetControlTutorialObject.SetActive(true);
			GameStateMachine.Instance.SemiTransparentLayer.SetActive(false);

			PlayerController.Instance.inputController.tutControllerUI.Frozen = false;
			PlayerController.Instance.respawn.allowSettingSpawnPoint = false;
			NotificationManager.Instance.Hidden = true;

			// Setup that needs the tutorial scene runs in the load callback, unless the state was
			// left first; the active controller UI is swapped for the tutorial's own and the
			// original is kept for OnExit.
			previousControllerUI = PlayerController.Instance.inputController.tutControllerUI;
			LevelManager.Instance.LoadSceneAdditive(GameStateMachine.Instance.FeetControlTutorialScene, () => {
				if (GameStateMachine.Instance.CurrentState != this) return;
				Time.timeScale = 1f;
				PlayerController.Instance.respawn.FindSpawnPoint();
				PlayerController.Instance.respawn.ForceTutorial();
				PlayerController.Instance.EnableTestControllerUI(forceShow: true);

				PlayerController.Instance.inputController.tutControllerUI
					= TutorialManager.Instance.footControlTutorial.tutorialControllerUI;

				PlayerController.Instance.testControllerUI.SetActive(false);

				// activate play state
				GameStateMachine.Instance.PlayObject.SetActive(true);
			});
		}
		
		public override void OnExit(GameState nextState)
        {
			PlayerController.Instance.EnablePuppetMaster(inMenu: false);

			// The no-argument call resolves to the Texture2D overload of StartLoading, because all
			// of that overload's parameters are optional.
			GameStateMachine.Instance.StartLoading();

			NotificationManager.Instance.Hidden = false;

            // Time stays at 0 after leaving, so the next state has to set timeScale itself;
            // ChallengeSelectionState and ChallengeSummaryState both do.
            Time.timeScale = 0f;

            // If the load callback never ran, previousControllerUI is the UI that is still active,
            // and this assignment changes nothing.
            PlayerController.Instance.inputController.tutControllerUI = previousControllerUI;
			PlayerController.Instance.EnableTestControllerUI(SettingsManager.Instance.DisplayController);

			GameStateMachine.Instance.FeetControlTutorialObject.SetActive(false);
			TutorialManager.Instance.ExitTutorialConfirmation.SetActive(false);
			GameStateMachine.Instance.StopLoading();
			PlayerController.Instance.ForceAnimationInMenu();
		}
	}
}
