/*
 * Builds a griptape material for one piece of board gear and applies it to the deck. LoadTask
 * awaits the loaded textures and passes them to GenerateMaterial, which applies them to the
 * database's base griptape material. The result is cached in material, and SetVisible puts it on
 * the customizer's deck parent whenever the gear becomes visible. Dispose cancels and awaits any
 * load still running before it destroys the cached material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;

using SkaterXL.Core;
using SkaterXL.Data;

public class GripTapeObject : BoardGearObject
{
    public Material material;
    public GripTapeObject(BoardGearInfo gearInfo, CharacterCustomizer customizer) : base(gearInfo, customizer)
    {
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        // The base visibility change happens first, so an early return below only skips applying
        // the material.
        if (visible)
        {
            if (customizer == null)
            {
                Debug.LogError($"{gearInfo}: customizer is null for griptape {gearInfo.name}");
                return;
            }
            if (material == null)
            {
                Debug.LogWarning($"{gearInfo}: material is null for griptape {gearInfo.name}");
                return;
            }
            Debug.Log($"{gearInfo}Applying cached material for griptape material: {material}");
            ChangeMaterialOn(customizer.DeckParent.gameObject, material, gearInfo.type);
        }
    }

    protected override async Task LoadTask()
    {
        var textures = await LoadTextures();
        if (textures == null)
        {
            Debug.LogError($"Failed to load Texture changes for {gearInfo}");
            Failed();
            return;
        }

        material = await GenerateMaterial(textures);
        // This applies the new material now if the gear was made visible before loading finished.
        SetVisible(Visible);

        Finished();
    }

    private async Task<Material> GenerateMaterial(Dictionary<string, Dictionary<string, Texture>> textures)
    {
        var baseMaterial = await GearDatabase.Instance.GetGriptapeMaterial();
        if (textures.Values.Count == 0)
        {
            Debug.LogWarning($"texture changes empty for gear {gearInfo}");
            return baseMaterial;
        }
        // Only the first material ID's texture changes are used, and any others are ignored.
        if (textures.Values.Count > 1)
        {
            Debug.LogWarning("Griptape TextureContainer has more than one MaterialID");
        }

        var mat = baseMaterial.GenerateMaterialWithChanges(textures.Values.First(), null);
        instantiatedMaterials.Add(mat);
        return mat;
    }

    public override async void Dispose()
    {
        CatchErrors();
        if (IsLoading)
        {
            CancelLoading();
            // Waiting here lets the load end before the material is destroyed.
            if (LoadingTask != null)
            {
                await LoadingTask;
            }
        }

        if (material != null)
        {
            UnityEngine.Object.Destroy(material);
            material = null;
        }

        base.Dispose();
    }
}
