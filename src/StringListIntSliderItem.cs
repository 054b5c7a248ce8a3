/*
 * Slider that picks an index into a string list, shows the chosen string through FloatToText, and
 * reports the rounded index to setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class StringListIntSliderItem:MenuSettingsItem<int, MenuSlider>
{
    private UnityAction<float> listener;

    public List<string> values;

    public override void UpdateItem()
    {
        base.UpdateItem();

        if (listener != null)
        {
            selectable.onValueChanged.RemoveListener(listener);
        }

        var currentValue = getter();

        selectable.GetComponent<FloatToText>().Strings = values.ToArray();
        selectable.label.text = label.LocalizedIf(localize);
        selectable.minValue = 0;
        // The range is 0 to Count - 1, so three strings give indices 0, 1 and 2.
        selectable.maxValue = values.Count - 1;
        selectable.wholeNumbers = true;

        // Assigned before AddListener, so loading the current index does not call setter.
        selectable.value = currentValue;

        listener = new UnityAction<float>(OnValueChanged);
        selectable.onValueChanged.AddListener(listener);
    }

    private void OnValueChanged(float value)
    {
        setter(Mathf.Clamp(Mathf.RoundToInt(value),0, values.Count));
    }
}
