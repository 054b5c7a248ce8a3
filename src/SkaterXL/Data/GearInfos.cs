/*
 * Serializable descriptions of gear and bodies with their material texture changes, the templates
 * that place gear by category, and a lookup of built-in skaters by body ID. Two clothing pieces
 * block each other only when their categories match. GetBuiltInSkater lower-cases the ID and
 * searches GearDatabase.Instance.builtInSkaters for a skater whose body type, lower-cased, equals
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SkaterXL.Data
{
	public interface ICharacterCustomizationItem
	{
	}

	public interface IGearFilter
	{
	}

	public enum GearRoomCameraView
	{
	}

	[Serializable]
	public class TextureChange
	{
		public string textureID;
		public string path;
	}

	[Serializable]
	public class MaterialChange
	{
		public string materialID;
		public TextureChange[] textureChanges;
	}

	[Serializable]
	public class GearInfo : ICharacterCustomizationItem
	{
		public string name;
		public string type;
		public string[] tags;
		public bool isCustom;
		public MaterialChange[] materialChanges;

		public override string ToString()
		{
			// For example, type "Hat" and name "Cap" give "[Hat] Cap".
			return "[" + type + "] " + name;
		}
	}

	[Serializable]
	public class CharacterGearInfo : GearInfo
	{
	}

	[Serializable]
	public class CharacterBodyInfo : GearInfo
	{
	}

	[Serializable]
	public class BoardGearInfo : GearInfo
	{
	}

	public enum ClothingGearCategory
	{
		Hat,
		Top,
		Bottom
	}

	public static class GearCategoryHelper
	{
		// Two pieces of one category cannot be worn together.
		public static bool Blocks(ClothingGearCategory a, ClothingGearCategory b)
		{
			return a == b;
		}
	}

	[Serializable]
	public class GearTemplate
	{
		public string id;
		public string path;
	}

	[Serializable]
	public class CharacterGearTemplate : GearTemplate
	{
		public ClothingGearCategory category;
		public List<SkaterXL.Core.GearAlphaMaskConfig> alphaMasks = new List<SkaterXL.Core.GearAlphaMaskConfig>();
	}

	[Serializable]
	public class CharacterBodyTemplate : GearTemplate
	{
		public Vector3 leftEyeLocalPosition;
		public Vector3 rightEyeLocalPosition;
	}

	[Serializable]
	public class CharacterBody
	{
	}

	[Serializable]
	public class CustomizedPlayerDataV2
	{
		public CharacterBodyInfo body;

		public bool IsSkater(string bodyID)
		{
			// False when body or its type is null. bodyID is not lower-cased here, so "ABC" never
			// matches.
			return body?.type != null && body.type.ToLower() == bodyID;
		}

		public static CustomizedPlayerDataV2 GetBuiltInSkater(string bodyID)
		{
			// Returns null when no built-in skater matches, including when the ID is null.
			return GearDatabase.Instance.builtInSkaters.FirstOrDefault(s => s.IsSkater(bodyID?.ToLower()));
		}
	}
}
