/*
 * Translates a string on request and falls back to the original when no translation is found.
 */
using I2.Loc;

public static class LocalizationExtensions
{
	public static string LocalizedIf(this string text, bool localize)
	{
		if (!localize)
		{
			return text;
		}
		string translation = LocalizationManager.GetTranslation(text);
		return string.IsNullOrEmpty(translation) ? text : translation;
	}
}
