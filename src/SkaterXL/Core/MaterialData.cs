/*
 * Serializable settings for head and torso alpha masks and for property renames. The Material
 * extension copies a material and assigns textures on the copy only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SkaterXL.Core
{
	public enum AlphaMaskLocation
	{
		Head,
		Torso
	}

	[Serializable]
	public class AlphaMaskTextureInfo
	{
		public AlphaMaskLocation type;
		public Texture2D texture;
	}

	[Serializable]
	public class GearAlphaMaskConfig
	{
		public AlphaMaskLocation MaskLocation;
		public int Threshold;
	}

	[Serializable]
	public class PropertyNameSubstitution
	{
		public string oldName;
		public string newName;
	}

	public static class MaterialExtensions
	{
		// A copy of the material with each texture set on its property, renamed where a substitution names it.
		public static Material GenerateMaterialWithChanges(this Material material, Dictionary<string, Texture> textures, Dictionary<string, string> substitutions)
		{
			Material result = new Material(material);
			foreach (KeyValuePair<string, Texture> change in textures)
			{
				string property = change.Key;
				// A null substitutions dictionary means no renaming. If two keys rename to one
				// property, the texture set last is kept.
				if (substitutions != null && substitutions.TryGetValue(property, out string newName))
				{
					property = newName;
				}
				result.SetTexture(property, change.Value);
			}
			return result;
		}
	}
}
