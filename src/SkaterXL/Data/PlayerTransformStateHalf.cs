using System;
using UnityEngine;

namespace SkaterXL.Data
{
	// A player's pose: bone transforms relative to a ground point, and the camera.
	[Serializable]
	public struct PlayerTransformStateHalf
	{
		public Vector3 groundPosition;
		public Quaternion groundRotation;
		public Vector3[] positions;
		public Quaternion[] rotations;
		public CameraState camera;

		// The same pose moved so that its ground point, and the camera with it, lands on the given
		// point and rotation.
		public PlayerTransformStateHalf WithGroundPoint(Vector3 position, Quaternion rotation)
		{
			PlayerTransformStateHalf state = this;
			Quaternion delta = rotation * Quaternion.Inverse(groundRotation);
			state.groundPosition = position;
			state.groundRotation = rotation;
			state.camera.position = position + delta * (camera.position - groundPosition);
			state.camera.rotation = delta * camera.rotation;
			return state;
		}
	}
}
