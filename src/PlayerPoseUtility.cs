using System.Collections.Generic;
using SkaterXL.Data;
using UnityEngine;

public static class PlayerPoseUtility
{
	// Poses by name, as recorded around a ground point.
	public static Dictionary<string, PlayerTransformStateHalf> poses = new Dictionary<string, PlayerTransformStateHalf>();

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
