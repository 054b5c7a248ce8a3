/*
 * Captures a transform's world position and rotation as a plain value snapshot.
 */
using UnityEngine;

namespace SkaterXL.Data
{
	public struct TransformInfo
	{
		public Vector3 position;
		public Quaternion rotation;

		public TransformInfo(Transform transform)
		{
			position = transform.position;
			rotation = transform.rotation;
		}
	}
}
