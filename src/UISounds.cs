/*
 * Singleton that plays its exit, select and trick-failed clips as one-shots, and does nothing when
 * the audio source or the clip is unassigned.
 */
using UnityEngine;

public class UISounds : MonoBehaviourSingleton<UISounds>
{
	public AudioSource audioSource;
	public AudioClip exitClip;
	public AudioClip selectMajorClip;
	public AudioClip trickFailedClip;

	public void PlayOneShotExit()
	{
		PlayOneShot(exitClip);
	}

	public void PlayOneShotSelectMajor()
	{
		PlayOneShot(selectMajorClip);
	}

	public void PlayOneShotTrickFailed()
	{
		PlayOneShot(trickFailedClip);
	}

	private void PlayOneShot(AudioClip clip)
	{
		if (audioSource != null && clip != null)
		{
			audioSource.PlayOneShot(clip);
		}
	}
}
