/*
 * Binds a menu slider to a list of strings. The slider covers the whole-number indices 0 to
 * Count-1, its text comes from the list, and moving it passes the string at the rounded index to
 * setter.
 */
using Dreamteck.Splines;
using SkaterXL.Map;
using UnityEngine;
using UnityEngine.Events;

public class StringListSliderItem : MenuSettingsItem<string, MenuSlider>
{
    private UnityAction<float> listener;

    public System.Collections.Generic.List<string> values;

    public override void UpdateItem()
    {
        base.UpdateItem();

        // Removing the earlier listener keeps repeated UpdateItem calls from stacking handlers.
        if (listener != null)
        {
            selectable.onValueChanged.RemoveListener(listener);
        }

        string myValue = getter();

        selectable.GetComponent<FloatToText>().Strings = values.ToArray();
        selectable.label.text = label.LocalizedIf(localize);
        selectable.minValue = 0;
        selectable.maxValue = values.Count - 1;
        selectable.wholeNumbers = true;
        // IndexOf gives -1 when the current value is not in the list.
        selectable.value = values.IndexOf(myValue);


        listener = new UnityAction<float>(OnValueChanged);

        selectable.onValueChanged.AddListener(listener);
    }

    private void OnValueChanged(float value)
    {
        setter(values[Mathf.RoundToInt(value)]);
    }
}
