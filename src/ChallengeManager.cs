/*
 * Tracks one running challenge: starting loads its replay data and makes it current, and stopping
 * logs it when there is one and then clears it.
 */
using UnityEngine;

public class ChallengeManager : MonoBehaviourSingleton<ChallengeManager>
{
	public Component previewController;

	public ChallengeInfo currentChallenge { get; private set; }

	public void StartChallenge(ChallengeInfo challenge)
	{
		challenge.Load();
		currentChallenge = challenge;
		Debug.Log("Challenge started: " + challenge.replayFilePath);
	}

	public void StopChallenge()
	{
		if (currentChallenge != null)
		{
			Debug.Log("Challenge stopped: " + currentChallenge.replayFilePath);
		}
		currentChallenge = null;
	}
}
