/*
 * Serializable gear and body records, plus an extension that matches customization data against a
 * skater by body ID.
 */
using System;
using Newtonsoft.Json;
using SkaterXL.Data;
using UnityEngine.AddressableAssets;

[Serializable]
public class CustomizedPlayerData
{
    public CharacterGear[] gear;
    public CharacterBody body;
}

[Serializable]
public class CharacterGear
{
    public string id;
    public string name;
    public string path;
}

public static class CustomizedPlayerDataV2Extension
{
    /// <summary>
    /// Lowercases the skater's bodyID before comparing; a null skater or bodyID is passed on as
    /// null.
    /// </summary>
    public static bool IsSkater(this CustomizedPlayerDataV2 data, SkaterInfo skater)
    {
        return data.IsSkater(skater?.bodyID?.ToLower());
    }
}
