/*
 * Holds a registry of levels keyed by hash and keeps at most one additively loaded scene, tracked
 * in additiveScene. LoadSceneAdditive runs a coroutine. It first waits for any earlier additive
 * scene to unload, then waits for the new load, records the scene and calls the callback.
 * UnloadAdditiveScene starts an unload without waiting and forgets the scene at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviourSingleton<LevelManager>
{
	public LevelInfo currentLevel;
	public Dictionary<string, LevelInfo> HashToLevelDict = new Dictionary<string, LevelInfo>();
	private Scene additiveScene;

	public LevelInfo GetLevelForHash(string hash)
	{
		// TryGetValue leaves level null for an unknown hash, so the caller gets null.
		HashToLevelDict.TryGetValue(hash, out LevelInfo level);
		return level;
	}

	public void LoadSceneAdditive(string sceneName, Action onLoaded)
	{
		StartCoroutine(LoadSceneAdditiveRoutine(sceneName, onLoaded));
	}

	private IEnumerator LoadSceneAdditiveRoutine(string sceneName, Action onLoaded)
	{
		// Only one additive scene is kept; a previous one is unloaded first.
		if (additiveScene.IsValid())
		{
			AsyncOperation unload = SceneManager.UnloadSceneAsync(additiveScene);
			while (!unload.isDone)
			{
				yield return null;
			}
		}

		AsyncOperation load = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		while (!load.isDone)
		{
			yield return null;
		}

		// The scene is recorded before the callback runs, so the callback can already rely on it.
		additiveScene = SceneManager.GetSceneByName(sceneName);
		onLoaded?.Invoke();
	}

	public void UnloadAdditiveScene(bool unloadUnusedAssets)
	{
		if (additiveScene.IsValid())
		{
			SceneManager.UnloadSceneAsync(additiveScene);
			// Resetting to default makes IsValid false, so a later load does not try to unload it
			// again.
			additiveScene = default;
		}

		if (unloadUnusedAssets)
		{
			Resources.UnloadUnusedAssets();
		}
	}
}
