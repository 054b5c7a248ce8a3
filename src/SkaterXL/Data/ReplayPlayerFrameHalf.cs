using System;
using UnityEngine;

namespace SkaterXL.Data
{
	// One recorded frame of a player: its transforms, kept at half precision when written, with the
	// ground point they are relative to, the camera and the pin.
	[Serializable]
	public class ReplayPlayerFrameHalf
	{
		public float time;
		public double serverTime;
		public Vector3 groundPosition;
		public Quaternion groundRotation = Quaternion.identity;
		public Vector3[] positions = new Vector3[0];
		public Quaternion[] rotations = new Quaternion[0];
		public CameraState camera;
		public Vector3 pinPosition;
	}
}
