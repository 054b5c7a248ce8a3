using UnityEngine;

// The clock that recorded and played back frames are stamped with.
public static class PlayTime
{
	public static float time => Time.time;
}
