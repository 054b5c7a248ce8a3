/*
 * Represents a character body as gear. The constructor looks up a template for the body type and
 * marks the object failed when none exists. Showing the body also applies the customizer's masks
 * and adjusts the eyes for that template.
 */
using SkaterXL.Data;
using UnityEngine;

public class CharacterBodyObject : CharacterGearObject
{
	public new CharacterBodyTemplate template
	{
		get
		{
			return base.template as CharacterBodyTemplate;
		}
		set
		{
			base.template = value;
		}
	}

	public new CharacterBodyInfo gearInfo
	{
		get
		{
			return base.gearInfo as CharacterBodyInfo;
		}
		set
		{
			base.gearInfo = value;
		}
	}

	public CharacterBodyObject(CharacterBodyInfo body, CharacterCustomizer customizer)
		: base(customizer)
	{
		gearInfo = body;
		template = GearDatabase.Instance.GetBodyTemplateForID(body.type);
		if (template == null)
		{
			Failed();
		}
	}

	/// <summary>
	/// Any other body object is blocked, whatever its type or template.
	/// </summary>
	public override bool Blocks(GearObject other)
	{
		return other is CharacterBodyObject;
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
				customizer.AdjustEyesForBody(template);
			}
		}
	}
}
