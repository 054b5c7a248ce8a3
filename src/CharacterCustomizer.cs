/*
 * Dresses a character. Gear pieces are kept in equippedGear, gear prefabs are instantiated under
 * the clothing parent and rebound to the character's skeleton, and the masks of visible clothing
 * are applied to another object. EquipGear removes the pieces the new one blocks before adding it.
 * ApplyMasksTo reads whatever is in the list at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using SkaterXL.Core;
using SkaterXL.Data;
using UnityEngine;

public class CharacterCustomizer : MonoBehaviour
{
	public Transform clothingParent;

	public Transform deckParent;

	public Transform boardParent;

	public Transform skeletonRoot;

	public Transform leftEye;

	public Transform rightEye;

	/// <summary>
	/// Pieces are kept in the order they were equipped, and that order feeds the mask hash in
	/// ApplyMasksTo.
	/// </summary>
	public List<GearObject> equippedGear = new List<GearObject>();

	public Transform ClothingParent => clothingParent;

	public Transform DeckParent => deckParent;

	// A new piece replaces every worn piece it blocks, is shown and starts loading.
	public void EquipGear(GearObject gear)
	{
		// A piece whose load already failed is neither added nor allowed to remove anything.
		if (gear.State == GearObjectState.Failed)
		{
			return;
		}
		// ToList copies the matches first, so removing them does not change the list while it is
		// being enumerated.
		foreach (GearObject blocked in equippedGear.Where(g => gear.Blocks(g)).ToList())
		{
			blocked.Dispose();
			equippedGear.Remove(blocked);
		}
		equippedGear.Add(gear);
		gear.SetVisible(true);
		gear.Load();
	}

	public GameObject InstantiateGearPrefab(GameObject prefab, GearInfo gearInfo)
	{
		// The instance is reset to local identity, so it sits at the clothing parent's origin.
		GameObject instance = Instantiate(prefab, clothingParent);
		instance.name = gearInfo.name;
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localRotation = Quaternion.identity;
		instance.transform.localScale = Vector3.one;
		// Bones are rebound before the material controllers search for their targets.
		SetSMRBones(instance);
		foreach (MaterialController mc in instance.GetComponentsInChildren<MaterialController>(true))
		{
			mc.FindTargets();
		}
		return instance;
	}

	// The visible clothing's masks cut away what they cover on the given object.
	public void ApplyMasksTo(GameObject target)
	{
		// The target's own masks are left out, so a piece is never cut by itself; clothing without
		// a template adds nothing.
		List<GearAlphaMaskConfig> masks = equippedGear.OfType<ClothingGearObjet>()
			.Where(g => g.Visible && g.gameObject != target && g.template != null)
			.SelectMany(g => g.template.alphaMasks).ToList();
		// The hash depends on mask order and on every mask's values. For one mask with location 2
		// and threshold 5: 17*31 + 2*1024 + 5 = 2580. `unchecked` lets long lists wrap instead of
		// throwing.
		int hash = 17;
		foreach (GearAlphaMaskConfig mask in masks)
		{
			hash = unchecked(hash * 31 + (int)mask.MaskLocation * 1024 + mask.Threshold);
		}
		foreach (MaterialController mc in target.GetComponentsInChildren<MaterialController>(true))
		{
			mc.UpdateAlphaMaskFor(masks, hash);
		}
	}

	public void AdjustEyesForBody(CharacterBodyTemplate body)
	{
		// With no body or a missing eye, the eye positions stay unchanged.
		if (body == null || leftEye == null || rightEye == null)
		{
			return;
		}
		leftEye.localPosition = body.leftEyeLocalPosition;
		rightEye.localPosition = body.rightEyeLocalPosition;
	}

	// Skinned meshes of a gear prefab are bound to the character's own bones of the same names.
	public void SetSMRBones(GameObject target)
	{
		if (skeletonRoot == null)
		{
			return;
		}
		Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
		// The search includes skeletonRoot itself, and when several bones share a name the first
		// one found wins.
		foreach (Transform bone in skeletonRoot.GetComponentsInChildren<Transform>(true))
		{
			if (!bones.ContainsKey(bone.name))
			{
				bones.Add(bone.name, bone);
			}
		}
		foreach (SkinnedMeshRenderer smr in target.GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			// Each bone is swapped for the character's bone of the same name; null or unmatched
			// bones are kept as they are.
			smr.bones = smr.bones.Select(b => b != null && bones.TryGetValue(b.name, out Transform own) ? own : b).ToArray();
			if (smr.rootBone != null && bones.TryGetValue(smr.rootBone.name, out Transform root))
			{
				smr.rootBone = root;
			}
		}
	}

	public void SetBoardVisible(bool visible)
	{
		boardParent.gameObject.SetActive(visible);
	}
}
