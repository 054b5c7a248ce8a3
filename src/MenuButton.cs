/*
 * A Button that reports activation through an overridable OnClicked, after the base handling. This
 * happens for left mouse clicks and submit events, and only while the button is active and
 * interactable. SetText can also make it the current UI selection.
 */
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuButton : Button
{
	public TMP_Text label;

	public void SetText(string text, bool firstSelected)
	{
		label.text = text;
		if (firstSelected)
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	protected virtual void OnClicked()
	{
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
		{
			OnClicked();
		}
	}

	public override void OnSubmit(BaseEventData eventData)
	{
		base.OnSubmit(eventData);
		if (IsActive() && IsInteractable())
		{
			OnClicked();
		}
	}
}
