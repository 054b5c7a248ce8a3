/*
 * Runs the gear selection screen as a game state. On enter it records the camera's transform,
 * hides the play object and loads the gear selector scene additively. On exit it moves the camera
 * back to that transform, closes the gear controller, disables active lights, shows the play
 * object again and unloads the additive scene. OnExit relies on OnEnter having stored the camera
 * transform first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkaterXL.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameManagement
{
    public class GearSelectionState : GameState
    {
        private Scene previousScene;
        private List<GameObject> disabledRootGameObjects;
        private LightProbes probes;
        private TransformInfo prevCameraTransform;
        public override void OnEnter(GameState prevState)
        {
            // Taken before the selector scene loads so OnExit can return the camera here.
            prevCameraTransform = new TransformInfo(Camera.main.transform);
            GameStateMachine.Instance.SemiTransparentLayer.SetActive(false);
            GameStateMachine.Instance.StartLoading();
            GameStateMachine.Instance.PlayObject.SetActive(false);
            LevelManager.Instance.LoadSceneAdditive(GameStateMachine.Instance.GearSelectorScene, () =>
            {
                // Runs as the load callback, so time scale is set to 1 only after the scene has
                // loaded.
                Time.timeScale = 1f;
            });
        }
        public override void OnExit(GameState nextState)
        {
            MonoBehaviourSingleton<UISounds>.Instance.PlayOneShotExit();
            MonoBehaviourSingleton<PlayerController>.Instance.cameraController.MoveCameraTo(
                prevCameraTransform.position,
                prevCameraTransform.rotation
                );
            GameStateMachine.Instance.StartLoading();
            // Any exception from closing the controller or disabling lights is swallowed, so the
            // remaining teardown still runs.
            try
            {
                GearSelectionController.Instance.OnClose();
                //Make sure the menu's lights are back to disabled before leaving the menu (because of garage shenanigans :| )
                GameObject.FindObjectsOfType<Light>().Where(l => l.isActiveAndEnabled).ToList().ForEach(l => l.enabled = false);
            }
            catch (Exception)
            {
            }
            // The play object is shown again before the additive scene is unloaded and loading
            // stops.
            GameStateMachine.Instance.PlayObject.SetActive(true);
            LevelManager.Instance.UnloadAdditiveScene(true);
            GameStateMachine.Instance.StopLoading();
            PlayerController.Instance.ForceAnimationInMenu();
        }

        private void SaveLightProbes()
        {
            // Keeps a reference to the current probes so RestoreLightProbes can assign them back.
            probes = LightmapSettings.lightProbes;
        }

        private void RestoreLightProbes()
        {
            LightmapSettings.lightProbes = probes;
        }

        public override bool OnlinePlayerVisible()
        {
            return false;
        }
    }
}
