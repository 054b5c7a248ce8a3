/*
 * Finds game modes by reflection on first access and caches the result. Every non-abstract
 * GameMode subtype with a public parameterless constructor is instantiated once to read its name,
 * and the list is sorted by that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SkaterXL.Multiplayer
{
	public static class GameModeDatabase
	{
		private static List<GameModeInfo> modes;

		// Every concrete game mode of the loaded assemblies, by name.
		public static List<GameModeInfo> gameModes => modes ??= AppDomain.CurrentDomain.GetAssemblies()
			.SelectMany(Types)
			.Where(t => typeof(GameMode).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			.Select(t => new GameModeInfo(t, ((GameMode)Activator.CreateInstance(t)).Name))
			.OrderBy(i => i.Name)
			.ToList();

		private static IEnumerable<Type> Types(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// An assembly whose types partly fail to load still yields the ones that did load.
				return e.Types.Where(t => t != null);
			}
		}
	}
}
