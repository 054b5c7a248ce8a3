/*
 * Gear loading runs through GearObjectState. Load moves a fresh piece from Initialized to Loading,
 * starts the subclass's LoadTask once and hands later callers the same task. The subclass calls
 * Finished or Failed, and an exception from LoadTask is kept and marks the piece Failed. Textures
 * the piece loads and materials it creates are tracked so Dispose can destroy them. Material
 * changes reach MaterialController components matched by their lower-cased material ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SkaterXL.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public enum GearObjectState
{
	Initialized,
	Loading,
	CancelRequested,
	Finished,
	Failed
}

// One piece of gear on a customizer: loads its assets once, can be cancelled, shown, hidden and disposed.
public abstract class GearObject
{
	public GearInfo gearInfo;

	public CharacterCustomizer customizer;

	/// <summary>
	/// Only materials created by ChangeTexturesOn are added here; materials passed to
	/// ChangeMaterialOn are not.
	/// </summary>
	public List<Material> instantiatedMaterials = new List<Material>();

	private readonly List<Texture> loadedTextures = new List<Texture>();

	/// <summary>
	/// Holds the exception LoadTask threw until CatchErrors logs it.
	/// </summary>
	private Exception loadError;

	public GearObjectState State { get; private set; }

	/// <summary>
	/// A cancel request still counts as loading until the subclass ends the load.
	/// </summary>
	public bool IsLoading => State == GearObjectState.Loading || State == GearObjectState.CancelRequested;

	public Task LoadingTask { get; private set; }

	public bool Visible { get; private set; }

	protected GearObject(CharacterCustomizer customizer)
	{
		this.customizer = customizer;
	}

	public Task Load()
	{
		// Any call after the first returns the stored task, or a completed task if none was
		// started.
		if (State != GearObjectState.Initialized)
		{
			return LoadingTask ?? Task.CompletedTask;
		}
		// The state is set before the task starts, so LoadTask already sees Loading up to its
		// first await.
		State = GearObjectState.Loading;
		LoadingTask = RunLoad();
		return LoadingTask;
	}

	private async Task RunLoad()
	{
		try
		{
			// On success RunLoad leaves the state alone; moving to Finished is LoadTask's job.
			await LoadTask();
		}
		catch (Exception e)
		{
			// The exception is caught, so the task from Load still completes normally, and the
			// error shows only through State and CatchErrors.
			loadError = e;
			Failed();
		}
	}

	protected abstract Task LoadTask();

	public void CancelLoading()
	{
		// Only the state changes here; a piece that is not loading keeps its state.
		if (IsLoading)
		{
			State = GearObjectState.CancelRequested;
		}
	}

	protected void Finished()
	{
		State = GearObjectState.Finished;
	}

	protected void Failed()
	{
		Debug.LogWarning($"Loading gear {gearInfo} failed");
		State = GearObjectState.Failed;
	}

	// Reports an error the load ended with, once.
	protected void CatchErrors()
	{
		if (loadError != null)
		{
			Debug.LogException(loadError);
			// The error is cleared, so a second call logs nothing.
			loadError = null;
		}
	}

	public virtual void SetVisible(bool visible)
	{
		Visible = visible;
	}

	public virtual bool Blocks(GearObject other)
	{
		// The base piece blocks nothing, so EquipGear removes nothing unless a subclass overrides
		// this.
		return false;
	}

	public virtual void Dispose()
	{
		// Each tracked material and texture is destroyed and the lists are cleared, so a second
		// Dispose has nothing left to destroy.
		foreach (Material material in instantiatedMaterials)
		{
			UnityEngine.Object.Destroy(material);
		}
		instantiatedMaterials.Clear();
		foreach (Texture texture in loadedTextures)
		{
			UnityEngine.Object.Destroy(texture);
		}
		loadedTextures.Clear();
	}

	public virtual void TransferTo(CharacterCustomizer newCustomizer)
	{
		// Only the customizer reference changes.
		customizer = newCustomizer;
	}

	protected async Task<GameObject> LoadPrefab(string path)
	{
		AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>(path);
		await handle.Task;
		// A handle that did not succeed yields null.
		return handle.Status == AsyncOperationStatus.Succeeded ? handle.Result : null;
	}

	// Textures per material ID and property, read from the files the gear info names; a missing file fails the load.
	protected async Task<Dictionary<string, Dictionary<string, Texture>>> LoadTextures()
	{
		var result = new Dictionary<string, Dictionary<string, Texture>>();
		// Null material or texture arrays count as empty.
		foreach (MaterialChange change in gearInfo.materialChanges ?? new MaterialChange[0])
		{
			var textures = new Dictionary<string, Texture>();
			foreach (TextureChange textureChange in change.textureChanges ?? new TextureChange[0])
			{
				// Textures load one at a time, each awaited before the next.
				Texture2D texture = await SaveManager.Instance.LoadModIOTexture(textureChange.path, false, TextureFormat.RGBA32);
				if (texture == null)
				{
					Debug.LogError($"{gearInfo}: texture {textureChange.path} could not be loaded");
					// The first texture that fails to load marks the piece Failed and returns
					// null, not a partial result; textures already loaded stay tracked for
					// Dispose.
					Failed();
					return null;
				}
				loadedTextures.Add(texture);
				// If a textureID appears twice, the later texture wins.
				textures[textureChange.textureID] = texture;
			}
			// Keys are adapted IDs, so "Shirt" and "shirt" share one entry, with the later one
			// winning, and a null ID becomes "".
			result[AdaptMaterialID(change.materialID)] = textures;
		}
		return result;
	}

	public static string AdaptMaterialID(string materialID)
	{
		// Null or empty gives ""; anything else is lower-cased, for example "Body_Mat" becomes
		// "body_mat".
		return string.IsNullOrEmpty(materialID) ? "" : materialID.ToLowerInvariant();
	}

	public static List<MaterialController> GetMaterialControllers(GameObject gameObject, string materialID)
	{
		string id = AdaptMaterialID(materialID);
		// Inactive children are included, and a controller with a null or empty ID matches a null
		// or empty requested ID.
		return gameObject.GetComponentsInChildren<MaterialController>(true).Where(mc => AdaptMaterialID(mc.materialID) == id).ToList();
	}

	public void ChangeTexturesOn(GameObject gameObject, Dictionary<string, Texture> textures, string materialID)
	{
		foreach (MaterialController mc in GetMaterialControllers(gameObject, materialID))
		{
			// Each controller gets its own new material built from a copy of the textures, and the
			// material is tracked for Dispose.
			Material material = mc.GenerateMaterialWithChanges(new Dictionary<string, Texture>(textures));
			instantiatedMaterials.Add(material);
			mc.SetMaterial(material);
		}
	}

	public void ChangeMaterialOn(GameObject gameObject, Material material, string materialID)
	{
		foreach (MaterialController mc in GetMaterialControllers(gameObject, materialID))
		{
			// The one given material is set on every matching controller and is not tracked, so
			// Dispose leaves it in place.
			mc.SetMaterial(material);
		}
	}
}

/// <summary>
/// Board pieces store a BoardGearInfo as their gearInfo.
/// </summary>
public abstract class BoardGearObject : GearObject
{
	protected BoardGearObject(BoardGearInfo gearInfo, CharacterCustomizer customizer)
		: base(customizer)
	{
		this.gearInfo = gearInfo;
	}
}
