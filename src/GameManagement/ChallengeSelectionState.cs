/*
 * Lets the player pick a challenge spot while the play UI is hidden. Entry records the respawn
 * pin's position and visibility, the camera transform and the main camera's audio listener
 * velocity mode. Exit writes each of them back, so pin or camera changes made during selection are
 * undone. Pressing Start requests PlayState, which runs that restore through OnExit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameManagement
{
	public class ChallengeSelectionState : GameState
	{

		Vector3 prevPinPosition;
		bool prevPinActive;
		/// <summary>
		/// This is the camera transform captured in OnEnter and reapplied in OnExit. Because the
		/// field is public, other code can read or change what gets restored.
		/// </summary>
		public Vector3 prevCamPosition;
		public Quaternion prevCamRotation;
		AudioVelocityUpdateMode prevAudioVelUpdateMode;

		public override void OnEnter(GameState prevState)
		{
			GameStateMachine.Instance.PlayObject.SetActive(false);
			GameStateMachine.Instance.SemiTransparentLayer.SetActive(false);
			// Time runs at normal speed during selection, whatever the previous state left it at.
			Time.timeScale = 1.0f;
			GameStateMachine.Instance.SpotSelectionObject.SetActive(true);
			prevPinPosition = PlayerController.Instance.respawn.pin.position;
			prevPinActive = PlayerController.Instance.respawn.pin.gameObject.activeSelf;
			prevCamPosition = PlayerController.Instance.cameraController._actualCam.position;
			prevCamRotation = PlayerController.Instance.cameraController._actualCam.rotation;
			AudioListener camAudioListener = Camera.main.GetComponent<AudioListener>();
			prevAudioVelUpdateMode = camAudioListener.velocityUpdateMode;
			// The listener's mode is switched for the selection view, and the old value is kept in
			// prevAudioVelUpdateMode for OnExit.
			camAudioListener.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		}
		
		public override void OnExit(GameState nextState)
		{
			// This assumes Camera.main still has an AudioListener, as it did in OnEnter.
			Camera.main.GetComponent<AudioListener>().velocityUpdateMode = prevAudioVelUpdateMode;
			PlayerController.Instance.respawn.pin.position = prevPinPosition;
			PlayerController.Instance.respawn.pin.gameObject.SetActive(prevPinActive);
			PlayerController.Instance.cameraController._actualCam.position = prevCamPosition;
			PlayerController.Instance.cameraController._actualCam.rotation = prevCamRotation;
			GameStateMachine.Instance.SpotSelectionObject.SetActive(false);
			GameStateMachine.Instance.PlayObject.SetActive(true);
			ChallengeManager.Instance.previewController.gameObject.SetActive(false);
			PlayerController.Instance.ForceAnimationInMenu();
		}

		public override void OnUpdate()
		{
			if (PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.Start) )
			{
				RequestTransitionTo(typeof(PlayState));
            }
		}
	}
}
