/*
 * Base for gear that exists as a Unity GameObject under a customizer. Loading fetches the prefab
 * at the template path, instantiates it through the customizer, then loads textures and applies
 * them per material. A cancel request is checked after each of these stages, and Finished is
 * called either way. Dispose cancels and awaits any running load before destroying the instance,
 * and TransferTo moves the instance to another customizer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dreamteck.Splines;
using Newtonsoft.Json;
using Numba;
using Numba.Awaiting.Engine;
using SkaterXL.Data;
using UnityEngine;

public abstract class CharacterGearObject : GearObject
{
	public GameObject gameObject;

	public GearTemplate template;

	protected CharacterGearObject(CharacterCustomizer customizer)
		: base(customizer)
	{
	}

	protected override async Task LoadTask()
	{
		GameObject gameObjectPrefab = await LoadPrefab(template.path);
		if (gameObjectPrefab == null)
		{
			Failed();
			return;
		}
		gameObject = customizer.InstantiateGearPrefab(gameObjectPrefab, gearInfo);
		// The instance's activation follows the current Visible flag even before its textures
		// arrive.
		gameObject.SetActive(Visible);
		if (State == GearObjectState.CancelRequested)
		{
			Finished();
			return;
		}
		Dictionary<string, Dictionary<string, Texture>> textures = await LoadTextures();
		if (textures == null)
		{
			return;
		}
		foreach (KeyValuePair<string, Dictionary<string, Texture>> materialProperties in textures)
		{
			ChangeTexturesOn(gameObject, materialProperties.Value, materialProperties.Key);
		}
		if (State == GearObjectState.CancelRequested)
		{
			Finished();
		}
		else
		{
			SetVisible(Visible);
			Finished();
		}
	}

	public override async void Dispose()
	{
		CatchErrors();
		if (IsLoading)
		{
			CancelLoading();
			if (LoadingTask != null)
			{
				// Awaiting the load first means the destroy below also covers any instance the
				// load created.
				await LoadingTask;
			}
		}
		if (gameObject != null)
		{
			UnityEngine.Object.Destroy(gameObject);
			gameObject = null;
		}
		base.Dispose();
	}

	public override void TransferTo(CharacterCustomizer newCustomizer)
	{
		base.TransferTo(newCustomizer);
		if (gameObject != null)
		{
			gameObject.transform.SetParent(newCustomizer.ClothingParent);
			newCustomizer.SetSMRBones(gameObject);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
		}
	}
}
