/*
 * Loads the asset bundle named by targetAsset from a Maps folder under the user's Documents
 * directory. When the bundle loads, it switches to the first scene the bundle holds.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DecryptAssetBundle : MonoBehaviour
{
	public string targetAsset = "";

	private AssetBundle asset;

	private void Start()
	{
		string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		folderPath += "/SkaterXL/Maps";
		asset = AssetBundle.LoadFromFile(Path.Combine(folderPath, targetAsset));
		if (asset != null)
		{
			LoadAsset(asset);
		}
	}

	private void LoadAsset(AssetBundle _asset)
	{
		string[] allScenePaths = _asset.GetAllScenePaths();
		// Single mode unloads the current scenes. The bundle must hold at least one scene path,
		// and that path's file name without its extension is used as the scene name.
		SceneManager.LoadScene(Path.GetFileNameWithoutExtension(allScenePaths[0]), LoadSceneMode.Single);
	}
}
