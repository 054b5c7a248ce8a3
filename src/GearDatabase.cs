/*
 * Holds body and gear templates, built-in skaters and the griptape material reference. ID lookups
 * ignore case, so "Shirt" finds the id "shirt", and return null when nothing matches. The griptape
 * material is loaded on the first call and the loaded material is reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SkaterXL.Data;
using UnityEngine;

public class GearDatabase : MonoBehaviourSingleton<GearDatabase>
{
	public List<CharacterBodyTemplate> bodyTemplates = new List<CharacterBodyTemplate>();

	public List<CharacterGearTemplate> gearTemplates = new List<CharacterGearTemplate>();

	public List<CustomizedPlayerDataV2> builtInSkaters = new List<CustomizedPlayerDataV2>();

	public AssetReferenceMaterial griptapeMaterial;

	private Material loadedGriptapeMaterial;

	public CharacterBodyTemplate GetBodyTemplateForID(string id)
	{
		return bodyTemplates.FirstOrDefault(t => string.Equals(t.id, id, StringComparison.OrdinalIgnoreCase));
	}

	public CharacterGearTemplate GetTemplateForID(string id)
	{
		return gearTemplates.FirstOrDefault(t => string.Equals(t.id, id, StringComparison.OrdinalIgnoreCase));
	}

	public async Task<Material> GetGriptapeMaterial()
	{
		if (loadedGriptapeMaterial == null)
		{
			loadedGriptapeMaterial = await griptapeMaterial.LoadAssetAsync().Task;
		}
		return loadedGriptapeMaterial;
	}
}
