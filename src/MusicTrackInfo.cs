/*
 * Serializable artist and track name for one music track.
 */
using System;

[Serializable]
public class MusicTrackInfo
{
	public string artistName;
	public string trackName;
}
