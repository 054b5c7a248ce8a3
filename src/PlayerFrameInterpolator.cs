using System.Collections.Generic;
using System.Linq;
using SkaterXL.Data;
using UnityEngine;

// Received frames of one network player state, kept in time order.
public class PlayerFrameInterpolator
{
	public List<ReplayPlayerFrameHalf> frames = new List<ReplayPlayerFrameHalf>();

	public int Count => frames.Count;

	public float NewestTime => frames.Count > 0 ? frames[frames.Count - 1].time : float.NegativeInfinity;

	public void Add(ReplayPlayerFrameHalf frame)
	{
		int i = frames.Count;
		while (i > 0 && frames[i - 1].time > frame.time)
		{
			i--;
		}
		frames.Insert(i, frame);
	}

	// The frame at the given time, blended between the two frames around it; the first or last
	// one outside their range.
	public ReplayPlayerFrameHalf Evaluate(float time)
	{
		int i = frames.FindIndex(f => f.time > time);
		if (i <= 0)
		{
			return frames[i < 0 ? frames.Count - 1 : 0];
		}
		ReplayPlayerFrameHalf a = frames[i - 1], b = frames[i];
		float t = (time - a.time) / (b.time - a.time);
		return new ReplayPlayerFrameHalf
		{
			time = time,
			groundPosition = Vector3.Lerp(a.groundPosition, b.groundPosition, t),
			groundRotation = Quaternion.Slerp(a.groundRotation, b.groundRotation, t),
			positions = a.positions.Select((p, k) => Vector3.Lerp(p, b.positions[k], t)).ToArray(),
			rotations = a.rotations.Select((r, k) => Quaternion.Slerp(r, b.rotations[k], t)).ToArray(),
			camera = new CameraState(Vector3.Lerp(a.camera.position, b.camera.position, t), Quaternion.Slerp(a.camera.rotation, b.camera.rotation, t), Mathf.Lerp(a.camera.fov, b.camera.fov, t)),
			pinPosition = Vector3.Lerp(a.pinPosition, b.pinPosition, t)
		};
	}
}
