/*
 * Shows a text and hides the object when that text is null or empty; a null template counts as
 * empty.
 */
using TMPro;
using UnityEngine;

public class VariableGraphic : MonoBehaviour
{
	public TMP_Text text;

	public void Show(MultiplayerInteractionDatabase.ChatMessageTemplate template)
	{
		ShowText(template != null ? template.Text : "");
	}

	public void ShowText(string value)
	{
		gameObject.SetActive(!string.IsNullOrEmpty(value));
		text.SetText(value);
	}
}
