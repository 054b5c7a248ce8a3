/*
 * Free skate mode, whose default settings hold one integer field: a time limit of 10.
 */
namespace SkaterXL.Multiplayer
{
	public class FreeSkateGameMode : GameMode
	{
		public override string Name => "Free Skate";

		public override Settings GetDefaultSettings() => new Settings { fields = { new Settings.SettingField<int>("Time Limit", 10) } };
	}
}
