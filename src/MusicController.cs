/*
 * Starts the game music once. StartedMusic is static and is reset when a controller wakes, so
 * later calls do nothing until then.
 */
using UnityEngine;

public class MusicController : MonoBehaviourSingleton<MusicController>
{
	public AudioSource gameMusicSource;

	public static bool StartedMusic { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		StartedMusic = false;
	}

	public void PlayGameMusic()
	{
		if (StartedMusic)
		{
			return;
		}
		StartedMusic = true;
		gameMusicSource.Play();
		Debug.Log("Playing game music");
	}
}
