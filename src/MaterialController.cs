/*
 * Swaps, edits and restores the shared materials in a set of renderer slots, and builds a combined
 * alpha-cut mask texture from gear mask configs. The first valid target's material is cached
 * lazily as the original. It is the base for generated and copied materials and what ResetMaterial
 * restores. SetMaterial marks the targets as changed. ResetMaterial then restores the original and
 * destroys each distinct replaced material. UpdateAlphaMaskFor rebuilds the mask only when the
 * hash changes, destroys the previous mask texture, and pushes the new one into each target's
 * _texture2D_alphacut slot. GenerateMaterialWithChanges also fills that slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkaterXL.Core;
using UnityEngine;

public class MaterialController : MonoBehaviour
{
	[Serializable]
	public class TargetMaterialConfig
	{
		public Renderer renderer;

		public int materialIndex;

		public Material sharedMaterial
		{
			get
			{
				return renderer.sharedMaterials[materialIndex];
			}
			// Renderer.sharedMaterials returns a copy of the array, so the slot is set on that
			// copy and the whole array is assigned back. The check skips the assignment when the
			// slot already holds this material.
			set
			{
				if (renderer.sharedMaterials[materialIndex] != value)
				{
					Material[] sharedMaterials = renderer.sharedMaterials;
					sharedMaterials[materialIndex] = value;
					renderer.sharedMaterials = sharedMaterials;
				}
			}
		}
	}

	private struct AlphaMask
	{
		public Texture2D texture;
		public byte threshold;

		public AlphaMask(Texture2D texture, byte threshold)
		{
			this.texture = texture;
			this.threshold = threshold;
		}
	}

	[Tooltip("Used for Board and Body which have more than one changable material.")]
	public string materialID;

	public List<TargetMaterialConfig> targets;

	public AlphaMaskTextureInfo[] alphaMasks;

	/// <summary>
	/// -1 marks that no mask has been built yet, so the first UpdateAlphaMaskFor call rebuilds
	/// unless its hash is also -1.
	/// </summary>
	private int currentMaskHash = -1;

	[SerializeField]
	private List<PropertyNameSubstitution> m_propertyNameSubstitutions;

	private Dictionary<string, string> m_propertyNameSubstitutionsDict;

	private Texture2D currentAlphaMask;

	private Material _originalMaterial;

	private bool didChangeMaterial;

	public Dictionary<string, string> PropertyNameSubstitutions
	{
		get
		{
			if (m_propertyNameSubstitutionsDict == null)
			{
				// Built once on first access, so later edits to the list are not picked up.
				// ToDictionary throws on a duplicate oldName.
				m_propertyNameSubstitutionsDict = m_propertyNameSubstitutions.ToDictionary((PropertyNameSubstitution s) => s.oldName, (PropertyNameSubstitution s) => s.newName);
			}
			return m_propertyNameSubstitutionsDict;
		}
	}

	private Material originalMaterial
	{
		get
		{
			// Cached from the first non-null target that has a renderer, at its materialIndex. If
			// none exists it stays null, and the lookup runs again on the next access.
			if (_originalMaterial == null)
			{
				TargetMaterialConfig targetMaterialConfig = targets.FirstOrDefault((TargetMaterialConfig t) => t != null && t.renderer != null);
				if (targetMaterialConfig != null)
				{
					_originalMaterial = targetMaterialConfig.sharedMaterial;
				}
			}
			return _originalMaterial;
		}
	}

	public void FindTargets()
	{
		if (targets == null || targets.Count == 0)
		{
			targets = (from r in GetComponentsInChildren<Renderer>()
				select new TargetMaterialConfig
				{
					renderer = r
				}).ToList();
		}
	}

	public Material GenerateMaterialWithChanges(Dictionary<string, Texture> textures)
	{
		// The caller's dictionary is changed in place. The current mask is added unless the caller
		// already supplied a texture for that key.
		if (currentAlphaMask != null && !textures.ContainsKey("_texture2D_alphacut"))
		{
			textures.Add("_texture2D_alphacut", currentAlphaMask);
		}
		return originalMaterial.GenerateMaterialWithChanges(textures, PropertyNameSubstitutions);
	}

	public void SetMaterial(Material mat)
	{
		// Reads originalMaterial before the swap, so the cache holds the renderer's existing
		// material rather than mat.
		_ = originalMaterial;
		targets.ForEach(delegate(TargetMaterialConfig tm)
		{
			tm.sharedMaterial = mat;
		});
		didChangeMaterial = true;
	}

	public void SetTexture(string propertyName, Texture texture)
	{
		targets.ForEach(delegate(TargetMaterialConfig t)
		{
			t.sharedMaterial.SetTexture(propertyName, texture);
		});
	}

	public Texture ReplaceTexture(string propertyName, Texture texture)
	{
		// Returns the first target's previous texture, or null when targets is empty.
		Texture result = targets.FirstOrDefault()?.sharedMaterial.GetTexture(propertyName);
		SetTexture(propertyName, texture);
		return result;
	}

	public Material GetMaterialCopy()
	{
		if (originalMaterial == null)
		{
			return null;
		}
		return new Material(originalMaterial);
	}

	public void ResetMaterial()
	{
		if (!didChangeMaterial)
		{
			return;
		}
		didChangeMaterial = false;
		List<Material> replacedMaterials = new List<Material>();
		foreach (TargetMaterialConfig target in targets)
		{
			// Each distinct replaced material is collected once, so a material shared by several
			// targets is destroyed only once.
			if (!replacedMaterials.Contains(target.sharedMaterial))
			{
				replacedMaterials.Add(target.sharedMaterial);
			}
			target.sharedMaterial = originalMaterial;
		}
		while (replacedMaterials.Count > 0)
		{
			if (replacedMaterials[0] != null)
			{
				UnityEngine.Object.Destroy(replacedMaterials[0]);
			}
			replacedMaterials.RemoveAt(0);
		}
	}

	public void UpdateAlphaMaskFor(List<GearAlphaMaskConfig> maskConfigs, int maskHash)
	{
		// Returns early when maskHash equals the last one seen, leaving the textures as they are.
		if (currentMaskHash == maskHash)
		{
			return;
		}
		currentMaskHash = maskHash;
		if (currentAlphaMask != null)
		{
			UnityEngine.Object.Destroy(currentAlphaMask);
		}
		currentAlphaMask = null;
		// On these early returns currentAlphaMask stays null, so GenerateMaterialWithChanges adds
		// no mask afterwards.
		if (maskConfigs.Count == 0)
		{
			return;
		}
		if (alphaMasks.Length == 0)
		{
			return;
		}
		List<AlphaMask> masks = new List<AlphaMask>();
		foreach (GearAlphaMaskConfig maskConfig in maskConfigs)
		{
			// Uses the first alphaMasks entry whose type matches the config's MaskLocation.
			// Configs with no match are skipped.
			if (alphaMasks.FirstOrDefault((AlphaMaskTextureInfo m) => m.type == maskConfig.MaskLocation) is AlphaMaskTextureInfo { texture: var texture })
			{
				masks.Add(new AlphaMask(texture, (byte)maskConfig.Threshold));
			}
		}
		if (masks.Count > 0)
		{
			currentAlphaMask = CreateAlphaMaskTexture(masks);
		}
		targets.ForEach(delegate(TargetMaterialConfig t)
		{
			try
			{
				t.sharedMaterial.SetTexture("_texture2D_alphacut", currentAlphaMask);
			}
			catch (Exception)
			{
			}
		});
	}

	private Texture2D CreateAlphaMaskTexture(List<AlphaMask> masks)
	{
		// Pixels are combined by index, so every mask must match the size of the first alphaMasks
		// entry. Any mismatch returns null, and no mask is set.
		int height = alphaMasks.First().texture.height;
		int width = alphaMasks.First().texture.width;
		if (masks.Where((AlphaMask m) => m.texture.height != height || m.texture.width != width).ToList().Count > 0)
		{
			return null;
		}
		Color[] maskColors = new Color[height * width];
		bool firstMask = true;
		Color white = Color.white;
		Color black = Color.black;
		foreach (AlphaMask mask in masks)
		{
			Color32[] pixels = mask.texture.GetPixels32();
			for (int i = 0; i < maskColors.Length; i++)
			{
				if (firstMask)
				{
					// The first mask makes a pixel white where red is above its threshold. Later
					// masks can only turn pixels black, where red is below their threshold. For
					// example, thresholds 100 then 50 with red 120 then 40 give white, then black.
					// A red value equal to the threshold gives black on the first mask but changes
					// nothing on later ones.
					maskColors[i] = (pixels[i].r > mask.threshold) ? white : black;
				}
				else if (pixels[i].r < mask.threshold)
				{
					maskColors[i] = black;
				}
			}
			firstMask = false;
		}
		// The caller owns this texture. UpdateAlphaMaskFor and OnDestroy destroy it when it is
		// replaced or when this component goes away.
		Texture2D texture2D = new Texture2D(width, height);
		texture2D.name = base.transform.root.name + "_Alpha Mask";
		texture2D.SetPixels(maskColors);
		texture2D.Apply();
		return texture2D;
	}

	private void OnDestroy()
	{
		if (currentAlphaMask != null)
		{
			UnityEngine.Object.Destroy(currentAlphaMask);
		}
		_originalMaterial = null;
	}
}
