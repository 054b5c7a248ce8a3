/*
 * Holds a game mode and its settings; Current is a shared static slot.
 */
using SkaterXL.Multiplayer;

namespace GameplayEvents
{
	public class GameModeInstance
	{
		public static GameModeInstance Current;

		public GameMode gameMode;

		public GameMode.Settings settings;
	}
}
