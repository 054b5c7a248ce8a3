/*
 * A singleton holding stance and display toggles, plus static account restriction flags with fixed
 * reason texts. ShowUGC is true whenever user-generated content is not restricted.
 */
using SkaterXL.Core;
using UnityEngine;

public class SettingsManager : MonoBehaviourSingleton<SettingsManager>
{
	public Stance stance;
	public bool DisplayController;
	public bool DisplayMusicTitles = true;

	public static bool UGCRestriction { get; set; }
	public static string UGCRestrictionReason { get; } = "User generated content is restricted on this account.";
	public static bool MPRestriction { get; set; }
	public static string MPRestrictionReason { get; } = "Multiplayer is restricted on this account.";
	public static bool ShowUGC => !UGCRestriction;
}
