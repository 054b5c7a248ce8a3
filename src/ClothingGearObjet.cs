/*
 * Clothing gear whose textures can be swapped temporarily and restored later. Both texture methods
 * wait until loading ends and act only when the object reached the Finished state. Replacing
 * records the original texture for each material and property in replacedTextures. Reverting
 * writes those textures back to every matching material controller and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Numba.Awaiting.Engine;
using SkaterXL.Data;
using UnityEngine;

public class ClothingGearObjet : CharacterGearObject
{
	private class ReplacedTextureInfo
	{
		public string materialID;
		public string propertyName;
		public Texture texture;

		public ReplacedTextureInfo(string materialID, string propertyName, Texture texture)
		{
			this.materialID = materialID;
			this.propertyName = propertyName;
			this.texture = texture;
		}
	}
	/// <summary>
	/// Holds at most one entry per material ID and property name, storing the texture that was in
	/// place before the first replacement.
	/// </summary>
	private List<ReplacedTextureInfo> replacedTextures = new List<ReplacedTextureInfo>();
	public new CharacterGearTemplate template
	{
		get
		{
			return base.template as CharacterGearTemplate;
		}
		set
		{
			base.template = value;
		}
	}

	public new CharacterGearInfo gearInfo
	{
		get
		{
			return base.gearInfo as CharacterGearInfo;
		}
		set
		{
			base.gearInfo = value;
		}
	}

	public ClothingGearObjet(CharacterGearInfo gearInfo, CharacterCustomizer customizer)
		: base(customizer)
	{
		this.gearInfo = gearInfo;
		template = GearDatabase.Instance.GetTemplateForID(gearInfo.type);
		if (template == null)
		{
			Failed();
		}
	}

	public override bool Blocks(GearObject other)
	{
		if (!(other is ClothingGearObjet))
		{
			return false;
		}
		// Blocking depends only on the two clothing categories, with the other item's category
		// passed first.
		return GearCategoryHelper.Blocks((other as ClothingGearObjet).template.category, template.category);
	}

	public override void SetVisible(bool visible)
	{
		base.SetVisible(visible);
		if (gameObject != null && customizer != null)
		{
			gameObject.SetActive(visible);
			if (visible)
			{
				customizer.ApplyMasksTo(gameObject);
			}
		}
	}

    public async void TemporarilyReplaceTexture(string materialID, string propertyName, Texture texture)
    {
        // As an async void method it cannot be awaited by callers, so the swap happens only after
        // any running load completes.
        if(IsLoading) await new WaitWhile(() => IsLoading);
        if(State == GearObjectState.Finished)
        {
            materialID = GearObject.AdaptMaterialID(materialID);
			Texture originalTexture = null;
            foreach(MaterialController mc in GetMaterialControllers(gameObject, materialID))
            {
				Texture oldTexture = mc.ReplaceTexture(propertyName, texture);
				if(oldTexture != null && originalTexture == null)
				{
					originalTexture = oldTexture;
				}
			}
			// A second replacement on the same material and property is not recorded, so reverting
			// restores the texture from before the first replacement rather than an intermediate
			// one.
			if(originalTexture != null && replacedTextures.FirstOrDefault(t => t.materialID == materialID && t.propertyName == propertyName) == null)
			{
				replacedTextures.Add(new ReplacedTextureInfo(materialID, propertyName, originalTexture));
			}
        }
	}

	public async void RevertReplacedTextures()
	{
		if (IsLoading)
		{
			await new WaitWhile(() => IsLoading);
		}
		if (State == GearObjectState.Finished)
		{
			foreach(var t in replacedTextures)
			{
				foreach (MaterialController mc in GetMaterialControllers(gameObject, t.materialID))
				{
					mc.SetTexture(t.propertyName, t.texture);
				}
			}
			replacedTextures.Clear();
		}
		
	}

}
