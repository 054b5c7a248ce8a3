/*
 * Binds a menu toggle to a bool setting: it copies the localized label and on/off texts, takes its
 * state from getter and forwards changes to setter.
 */
using Dreamteck.Splines;
using SkaterXL.Map;
using UnityEngine;
using UnityEngine.Events;

public class ToggleItem : MenuSettingsItem<bool, MenuToggle>
{
    private UnityAction<bool> listener;

    public string isOnText;
    public string isOffText;

    public override void UpdateItem()
    {
        base.UpdateItem();

        // Removing the earlier listener keeps repeated UpdateItem calls from stacking handlers.
        if (listener != null)
        {
            selectable.onValueChanged.RemoveListener(listener);
        }

        selectable.label.text = label.LocalizedIf(localize);
        selectable.isOnText = isOnText.LocalizedIf(localize);
        selectable.isOffText = isOffText.LocalizedIf(localize);
        // isOn is set before the new listener is added, so this item's listener does not send the
        // starting value back to setter.
        selectable.isOn = getter();


        listener = new UnityAction<bool>(setter.Invoke);

        selectable.onValueChanged.AddListener(listener);
    }
}
