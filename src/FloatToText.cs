/*
 * Turns a float into text according to the chosen conversion and raises onValueChanged with the
 * string.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class FloatToText : MonoBehaviour
{
	public enum ConversionType
	{
		Float,
		StringList,
		Int,
		Func
	}

	[Serializable]
	public class OnValueChanged : UnityEvent<string>
	{
	}

	public ConversionType conversion;

	[Header("Float Conversion")]
	[Range(0f, 10f)]
	public int DecimalPlaces;

	public string format = "{0}";

	public Func<float, string> toStringFunc;

	[Header("StringList Conversion")]
	public string[] Strings;

	public OnValueChanged onValueChanged;

	public void UpdateValue(float value)
	{
		string arg;
		switch (conversion)
		{
		default:
			// Reached only for enum values outside the declared ones, and shows up to three
			// decimals.
			arg = string.Format(format, value.ToString("0.###"));
			break;
		case ConversionType.Float:
			// With DecimalPlaces 2 this builds "F2", so 3.14159 becomes "3.14" before it is placed
			// into format.
			arg = string.Format(format, value.ToString("F" + DecimalPlaces));
			break;
		case ConversionType.Func:
			if (toStringFunc == null)
			{
				arg = string.Format(format, value.ToString("F" + DecimalPlaces));
			}
			else
			{
				// The function's output is sent as is, without going through format.
				arg = toStringFunc(value);
			}
			break;
		case ConversionType.StringList:
		{
			int index = Mathf.RoundToInt(value);
			// Example: with three strings, 2.6 rounds to 3 and fails this check. The error text is
			// sent and format is skipped.
			if (Strings.Length <= index || index < 0)
			{
				Debug.LogError("index: " + index + " out of range");
				onValueChanged?.Invoke("Error out of range");
				return;
			}
			arg = string.Format(format, Strings[index]);
			break;
		}
		case ConversionType.Int:
			arg = string.Format(format, Mathf.RoundToInt(value).ToString());
			break;
		}
		onValueChanged?.Invoke(arg);
	}
}
