/*
 * Pairs a scene path with its render pipeline asset.
 */
using System;
using UnityEngine.Rendering;

[Serializable]
public class SceneRPSettings
{
	public string scenePath;
	public RenderPipelineAsset settingsAsset;
}
