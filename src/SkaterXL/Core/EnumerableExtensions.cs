/*
 * Runs an action on each item of a copied list, so the action may change the source.
 */
using System;
using System.Collections.Generic;

namespace SkaterXL.Core
{
	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (T item in new List<T>(source))
			{
				action(item);
			}
		}
	}
}
