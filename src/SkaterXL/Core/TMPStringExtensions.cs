/*
 * Wraps text in a color tag; for example, red gives #FF0000, with alpha dropped.
 */
using UnityEngine;

namespace SkaterXL.Core
{
	public static class TMPStringExtensions
	{
		public static string AddTMPColorChange(this string text, Color color)
		{
			Color32 c = color;
			return $"<color=#{c.r:X2}{c.g:X2}{c.b:X2}>{text}</color>";
		}
	}
}
