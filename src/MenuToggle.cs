/*
 * A Toggle that writes isOnText or isOffText into valueText every frame.
 */
using TMPro;
using UnityEngine.UI;

public class MenuToggle : Toggle
{
	public TMP_Text label;
	public TMP_Text valueText;
	public string isOnText;
	public string isOffText;

	private void Update()
	{
		if (valueText != null)
		{
			valueText.text = isOn ? isOnText : isOffText;
		}
	}
}
