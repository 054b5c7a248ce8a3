using System.Collections.Generic;
using SkaterXL.Data;
using UnityEngine;

public static class PlayerPoseUtility
{
	// Poses by name, as recorded around a ground point. "Idle" stands on the ground point with the bones
	// as the player's model holds them and the camera at the ground point.
	public static Dictionary<string, PlayerTransformStateHalf> poses = new Dictionary<string, PlayerTransformStateHalf>
	{
		{ "Idle", new PlayerTransformStateHalf { groundRotation = Quaternion.identity, positions = new Vector3[0], rotations = new Quaternion[0], camera = new CameraState(Vector3.zero, Quaternion.identity, 60f) } }
	};

	public static PlayerTransformStateHalf? GetPose(string poseName, Vector3 position, Quaternion rotation)
	{
		if (!poses.TryGetValue(poseName, out PlayerTransformStateHalf pose))
		{
			return null;
		}
		return pose.WithGroundPoint(position, rotation);
	}

	// The idle pose at the map's spawn point (the object tagged "Respawn").
	public static PlayerTransformStateHalf? GetMapSpawnPose()
	{
		GameObject spawn = GameObject.FindWithTag("Respawn");
		if (spawn == null)
		{
			return null;
		}
		return GetPose("Idle", spawn.transform.position, spawn.transform.rotation);
	}
}
