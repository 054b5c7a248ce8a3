/*
 * Serializable camera pose: position, rotation and field of view, stored as eight floats by
 * ByteUtility.
 */
using System;
using UnityEngine;

namespace SkaterXL.Data
{
	[Serializable]
	public struct CameraState
	{
		public Vector3 position;
		public Quaternion rotation;
		public float fov;

		public CameraState(Vector3 position, Quaternion rotation, float fov)
		{
			this.position = position;
			this.rotation = rotation;
			this.fov = fov;
		}
	}
}
