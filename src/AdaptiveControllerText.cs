/*
 * Sets the attached TMP_Text to one of three inspector-written prompt strings whenever the object
 * is enabled, chosen by runtime platform. On Windows it checks the first joystick's name for
 * DualShock; anything else defaults to the Xbox text.
 */
using System.Linq;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class AdaptiveControllerText : MonoBehaviour
{
	TMP_Text text;
	[Multiline]
	public string XboxOneText;
	[Multiline]
	public string PS4Text;
	[Multiline]
	public string SwitchText;

	void OnEnable ()
	{
		switch (Application.platform) {
		case RuntimePlatform.PS4:
			SetPS4Text ();
			return;
		case RuntimePlatform.XboxOne:
			SetXboxText ();
			return;
		case RuntimePlatform.Switch:
			SetSwitchText ();
			return;
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
			// With no joystick connected the name becomes "unknown", which fails both checks and
			// selects the Xbox text.
			string joystickName = PlayerController.Instance.inputController.player.controllers.Joysticks.FirstOrDefault ()?.name ?? "unknown";

			if (joystickName.Contains ("Dual Shock") || joystickName.Contains ("DualShock")) {
				SetPS4Text ();
			} else {
				SetXboxText ();
			}
			return;
		default:
			SetXboxText ();
			return;
		}
	}

	public void SetXboxText ()
	{
		SetText (XboxOneText);
	}
	public void SetPS4Text ()
	{
		SetText (PS4Text);
	}
	public void SetSwitchText ()
	{
		SetText (SwitchText);
	}

	void SetText (string text)
	{
		// Fetched lazily so the public setters work even when called before OnEnable.
		if (this.text == null) {
			this.text = GetComponent<TMP_Text> ();
		}

		this.text.text = text;
	}
}
