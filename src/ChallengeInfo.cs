/*
 * Challenge entries keep a replay file path and a completion flag; Load reads the file into
 * ReplayData once, and Unload drops it.
 */
using System;
using System.IO;
using Malee;

[Serializable]
public class ChallengeInfo
{
	public string replayFilePath;

	public bool IsChallengeCompleted { get; set; }

	public byte[] ReplayData { get; private set; }

	public void Load()
	{
		// Nothing happens when data is already held, and ReplayData stays null when the file is
		// missing.
		if (ReplayData == null && File.Exists(replayFilePath))
		{
			ReplayData = File.ReadAllBytes(replayFilePath);
		}
	}

	public void Unload()
	{
		ReplayData = null;
	}
}

[Serializable]
public class TutorialInfo : ChallengeInfo
{
}

[Serializable]
public class TutorialInfosList : ReorderableArray<TutorialInfo>
{
}
