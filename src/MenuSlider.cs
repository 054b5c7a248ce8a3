/*
 * Adds a label text reference to the standard Slider.
 */
using TMPro;
using UnityEngine.UI;

public class MenuSlider : Slider
{
	public TMP_Text label;
}
