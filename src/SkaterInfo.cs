/*
 * Defines skater entries and the gear filters attached to them, with Unity-reorderable list
 * wrappers for skaters, gear, bodies and filters. Each SkaterInfo carries its own list of
 * TypeFilter objects. Each filter decides, item by item, whether that item belongs under the
 * filter's label by checking the gear type, whether the gear is custom and its tags. A skater's
 * built-in customization data and its customization file name both come from its bodyID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Malee;
using SkaterXL.Data;
using UnityEngine;

[Serializable]
public class SkaterList : ReorderableArray<SkaterInfo>
{
    public SkaterList(IEnumerable<SkaterInfo> source) : base(source)
    {

    }
}

[Serializable]
public class CharacterGearList : ReorderableArray<CharacterGearInfo>
{
    public CharacterGearList(IEnumerable<CharacterGearInfo> source) : base(source)
    {
    }
}

[Serializable]
public class CharacterBodyList : ReorderableArray<CharacterBodyInfo>
{
    public CharacterBodyList(IEnumerable<CharacterBodyInfo> source) : base(source)
    {
    }
}

[Serializable]
public class BoardGearList : ReorderableArray<BoardGearInfo>
{
    public BoardGearList(IEnumerable<BoardGearInfo> source) : base(source)
    {
    }
}

[Serializable]
public class TypeFilter : IGearFilter
{
    public string label;
    public GearRoomCameraView cameraView;
    public bool allowCustomGear = true;
    public string requiredTag;
    public string[] excludedTags;
    public string[] includedTypes;

    public string GetLabel()
    {
        return label;
    }

    /// <summary>
    /// Only GearInfo items can pass; checks run in order: non-empty type, custom-gear permission,
    /// required tag, excluded tags, then type membership.
    /// </summary>
    public bool Includes(ICharacterCustomizationItem item)
    {
        if (item is GearInfo gear)
        {
            if (string.IsNullOrEmpty(gear.type))
                return false;

            if (gear.isCustom && !allowCustomGear)
                return false;

            // A null or empty requiredTag means no tag is required.
            if (!string.IsNullOrEmpty(requiredTag))
            {
                if (gear.tags == null || !gear.tags.Contains(requiredTag))
                    return false;
            }

            // Excluded tags are checked only when the gear has tags, so untagged gear skips this
            // step.
            if (gear.tags != null && gear.tags.Length > 0)
            {
                foreach (var excludedTag in excludedTags)
                {
                    if (gear.tags.Contains(excludedTag))
                        return false;
                }
            }

            // Case-insensitive match, so includedTypes {"Shirt"} accepts a gear.type of "shirt".
            return includedTypes.Any(t => t.ToLower() == gear.type.ToLower());
        }

        return false;
    }
}

[Serializable]
public class TypeFilterList : ReorderableArray<TypeFilter>
{
    public TypeFilterList(List<TypeFilter> source) : base(source)
    {
    }
}

[Serializable]
public class SkaterInfo : ICharacterCustomizationItem
{
    public string bodyID;
    public string name;

    public enum Stance
    {
        Undefined = 0,
        Regular = 1,
        Goofy = 2
    }

    public Stance stance;

    [Reorderable]
    public TypeFilterList GearFilters;

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Combines the bodyID and name hashes; the default comparer gives a null string a hash of
    /// zero.
    /// </summary>
    public override int GetHashCode()
    {
        return (unchecked(-800228618 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(bodyID)) * -1521134295 +
               EqualityComparer<string>.Default.GetHashCode(name);
    }

    /// <summary>
    /// Looked up again on every access rather than stored.
    /// </summary>
    public CustomizedPlayerDataV2 customizations =>
        CustomizedPlayerDataV2.GetBuiltInSkater(bodyID);

    /// <summary>
    /// For example, bodyID "Skater1" gives "Customization_skater1"; bodyID must be non-null.
    /// </summary>
    public string CustomizationFileName => "Customization_" + bodyID.ToLower();
}
