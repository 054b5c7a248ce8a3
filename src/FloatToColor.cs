/*
 * Maps one float onto a single channel of a base color, in HSV or RGB, and raises an event with
 * the resulting color. GetValue reads that same channel back from a color. OnValidate keeps the
 * HSV and RGB copies of the base color in step.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class FloatToColor : MonoBehaviour
{
	public enum ConversionType
	{
		Hue,
		Saturation,
		Value,
		Red,
		Green,
		Blue
	}

	[Serializable]
	public class OnValueChanged : UnityEvent<Color>
	{
	}

	public ConversionType conversion;

	public Vector3 baseColorHSV;

	public Color baseColor = Color.red;

	public OnValueChanged onValueChanged;

	/// <summary>
	/// In the HSV modes the HSV vector is normalized and drives baseColor. In the RGB modes
	/// baseColor drives the HSV vector instead.
	/// </summary>
	private void OnValidate()
	{
		switch (conversion)
		{
		case ConversionType.Hue:
		case ConversionType.Saturation:
		case ConversionType.Value:
			// Hue wraps rather than clamps, so 1.25 becomes 0.25 and -0.1 becomes 0.9.
			baseColorHSV.x = Mathf.Repeat(baseColorHSV.x, 1f);
			baseColorHSV.y = Mathf.Clamp01(baseColorHSV.y);
			baseColorHSV.z = Mathf.Clamp01(baseColorHSV.z);
			baseColor = Color.HSVToRGB(baseColorHSV.x, baseColorHSV.y, baseColorHSV.z);
			break;
		default:
			Color.RGBToHSV(baseColor, out baseColorHSV.x, out baseColorHSV.y, out baseColorHSV.z);
			break;
		}
	}

	public void UpdateValue(float value)
	{
		Color arg = GetColor(value);
		onValueChanged?.Invoke(arg);
	}

	public Color GetColor(float value)
	{
		switch (conversion)
		{
		case ConversionType.Hue:
			// Example: base HSV (0, 1, 1) with value 0.5 gives HSVToRGB(0.5, 1, 1), which is pure
			// cyan.
			return Color.HSVToRGB(value, baseColorHSV.y, baseColorHSV.z);
		case ConversionType.Saturation:
			return Color.HSVToRGB(baseColorHSV.x, value, baseColorHSV.z);
		case ConversionType.Value:
			return Color.HSVToRGB(baseColorHSV.x, baseColorHSV.y, value);
		case ConversionType.Red:
			// The other two channels come from baseColor, and the three-argument constructor sets
			// alpha to 1.
			return new Color(value, baseColor.g, baseColor.b);
		case ConversionType.Green:
			return new Color(baseColor.r, value, baseColor.b);
		case ConversionType.Blue:
			return new Color(baseColor.r, baseColor.g, value);
		default:
			Debug.LogError("Unknown conversion: " + conversion);
			return baseColor;
		}
	}

	public float GetValue(Color value)
	{
		float H = 0f;
		float S = 0f;
		float V = 0f;
		switch (conversion)
		{
		case ConversionType.Hue:
			Color.RGBToHSV(value, out H, out S, out V);
			return H;
		case ConversionType.Saturation:
			Color.RGBToHSV(value, out H, out S, out V);
			return S;
		case ConversionType.Value:
			Color.RGBToHSV(value, out H, out S, out V);
			return V;
		case ConversionType.Red:
			return value.r;
		case ConversionType.Green:
			return value.g;
		case ConversionType.Blue:
			return value.b;
		default:
			Debug.LogError("Unknown conversion: " + conversion);
			return value.r;
		}
	}
}
