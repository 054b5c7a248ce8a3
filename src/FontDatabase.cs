/*
 * Holds the font list; Initialize loads the asset under the key "FontDatabase", stores it as
 * Instance and logs the font count, or 0 when nothing loaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class FontDatabase : ScriptableObject
{
	public static FontDatabase Instance { get; private set; }

	public List<TMP_FontAsset> fonts = new List<TMP_FontAsset>();

	public static async Task Initialize()
	{
		Instance = await Addressables.LoadAssetAsync<FontDatabase>("FontDatabase").Task;
		Debug.Log($"Fonts loaded: {(Instance != null ? Instance.fonts.Count : 0)}");
	}
}
