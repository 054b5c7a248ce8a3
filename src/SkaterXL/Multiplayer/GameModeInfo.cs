/*
 * Pairs a game mode's type with its display name.
 */
using System;

namespace SkaterXL.Multiplayer
{
	public class GameModeInfo
	{
		public Type classType;
		public string Name;

		public GameModeInfo(Type classType, string name)
		{
			this.classType = classType;
			Name = name;
		}
	}
}
