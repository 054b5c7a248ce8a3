/*
 * A serializable spawn pose whose rotation defaults to identity.
 */
using System;
using UnityEngine;

namespace PlayerServices
{
	[Serializable]
	public class RespawnInfo
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
	}
}
