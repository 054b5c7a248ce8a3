using SkaterXL.Core;
using UnityEngine;

public class SettingsManager : MonoBehaviourSingleton<SettingsManager>
{
	public Stance stance;
	public bool DisplayController;
	public bool DisplayMusicTitles = true;

	public static bool UGCRestriction { get; set; }
	public static string UGCRestrictionReason { get; set; } = "User generated content is restricted on this account.";
	public static bool MPRestriction { get; set; }
	public static string MPRestrictionReason { get; set; } = "Multiplayer is restricted on this account.";
	public static bool ShowUGC => !UGCRestriction;
}
