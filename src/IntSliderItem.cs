/*
 * Binds an integer setting to a slider: UpdateItem copies label, range and text conversion onto
 * the slider, loads the value from getter, then registers a listener that rounds slider floats and
 * passes them to setter.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class IntSliderItem : MenuSettingsItem<int, MenuSlider>
{
    private UnityAction<float> listener;

    public int min;
    public int max;

    public string format = "{0}";
    public Func<int, string> toStringFunc;
    public bool localizeFormat = false;

    public override void UpdateItem()
    {
        base.UpdateItem();

        // Removing the previous listener keeps repeated UpdateItem calls from stacking handlers
        // that would call setter several times per change.
        if (listener != null)
        {
            selectable.onValueChanged.RemoveListener(listener);
        }

        selectable.label.text = label.LocalizedIf(localize);
        var textConv = selectable.GetComponent<FloatToText>();
        if(toStringFunc != null)
        {
            textConv.conversion = FloatToText.ConversionType.Func;
            textConv.toStringFunc = f => toStringFunc(Mathf.RoundToInt(f));
        }
        else
        {
            textConv.conversion = FloatToText.ConversionType.Int;
            textConv.format = format.LocalizedIf(localizeFormat);
        }

        selectable.minValue = min;
        selectable.maxValue = max;
        selectable.wholeNumbers = true;

        // Assigned before AddListener, so loading the current value does not echo back into
        // setter.
        selectable.value = getter();

        listener = new UnityAction<float>(OnValueChanged);
        selectable.onValueChanged.AddListener(listener);
    }

    private void OnValueChanged(float value)
    {
        setter(Mathf.RoundToInt(value));
    }
}
