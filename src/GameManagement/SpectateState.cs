/*
 * Follows a network player with the player camera. Entering targets initialTarget, each update
 * eases the camera toward a point behind and above the target, and B goes back. Exiting clears
 * both the target and initialTarget, so the next entry follows whatever initialTarget has been set
 * by then.
 */
using UnityEngine;

namespace GameManagement
{
	public class SpectateState : GameState
	{
		public NetworkPlayerController initialTarget;
		public float followDistance = 3f;
		public float followHeight = 1.5f;
		public float followSpeed = 5f;

		public NetworkPlayerController Target { get; private set; }

		/// <summary>
		/// This is the camera transform that the player setup stores as _actualCam.
		/// </summary>
		private Transform Cam => PlayerController.Instance.cameraController._actualCam;

		public override bool AllowChat() => true;

		public override void OnEnter(GameState lastState)
		{
			Spectate(initialTarget, false);
		}

		public override void OnExit(GameState nextState)
		{
			initialTarget = null;
			Target = null;
		}

		public void SetCameraTransform(Vector3 position, Quaternion rotation)
		{
			Cam.position = position;
			Cam.rotation = rotation;
		}

		// The camera eases from its current pose towards the target, or cuts to it at once.
		public void Spectate(NetworkPlayerController target, bool instant)
		{
			Target = target;
			Debug.Log("Spectating " + (target != null ? target.NickName : "nobody"));
			if (instant)
			{
				// A t of 1 places the camera exactly on the follow pose.
				Follow(1f);
			}
		}

		public override void OnUpdate()
		{
			if (PlayerController.Instance.inputController.player.GetButtonDown(RewiredConsts.Action.B))
			{
				RequestTransitionBack();
				return;
			}
			// With followSpeed 5 and a 0.02 s frame, t is 0.1, so the camera covers a tenth of the
			// remaining gap each frame. Unscaled time keeps it moving when the time scale is 0.
			// Lerp and Slerp clamp t, so a long frame at most snaps the camera onto the pose.
			Follow(followSpeed * Time.unscaledDeltaTime);
		}

		private void Follow(float t)
		{
			// Without a target, the camera stays where it is.
			if (Target == null)
			{
				return;
			}
			Transform target = Target.transform;
			// Example: a target at the origin facing +z, with distance 3 and height 1.5, gives (0,
			// 1.5, -3), looking down toward the target.
			Vector3 position = target.position - target.forward * followDistance + Vector3.up * followHeight;
			Cam.position = Vector3.Lerp(Cam.position, position, t);
			Cam.rotation = Quaternion.Slerp(Cam.rotation, Quaternion.LookRotation(target.position - position), t);
		}
	}
}
