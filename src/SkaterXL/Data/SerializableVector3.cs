/*
 * Field-by-field copy of a Vector3 that converts back implicitly wherever a Vector3 is expected.
 */
using System;
using UnityEngine;

namespace SkaterXL.Data
{
	[Serializable]
	public struct SerializableVector3
	{
		public float x;
		public float y;
		public float z;

		public SerializableVector3(Vector3 v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
		}

		public static implicit operator Vector3(SerializableVector3 v) => new Vector3(v.x, v.y, v.z);
	}
}
