using System.Collections.Generic;
using SkaterXL.Data;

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
}
