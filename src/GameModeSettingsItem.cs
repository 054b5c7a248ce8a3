/*
 * Shows one game mode setting; SetSettingField stores the field and fills the name and value texts
 * from it.
 */
using SkaterXL.Multiplayer;
using TMPro;
using UnityEngine;

public class GameModeSettingsItem : MonoBehaviour
{
	public TMP_Text nameText;
	public TMP_Text valueText;
	public GameMode.Settings.SettingFieldBase field;

	public void SetSettingField(GameMode.Settings.SettingFieldBase settingField)
	{
		field = settingField;
		nameText.SetText(field.name);
		valueText.SetText(field.ValueText);
	}
}
