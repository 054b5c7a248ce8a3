/*
 * Shows and hides a full-screen loading overlay. Both StartLoading overloads set the background
 * and then call Show. Show sets IsLoading, resets the bar and shows the bar only when progress
 * will be reported. StopLoading clears the flag and hides the overlay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour
{
	public GameObject loadingScreen;
	public RawImage background;
	public TMP_Text labelText;
	public Slider progressBar;

	public bool IsLoading { get; private set; }

	public void StartLoading(bool hasProgressInformation, Color color, string label = "Loading")
	{
		background.texture = null;
		background.color = color;
		Show(hasProgressInformation, label);
	}

	public void StartLoading(bool hasProgressInformation = false, Texture2D image = null, string label = "Loading")
	{
		background.texture = image;
		// With no image the background is plain black; white leaves the image's own colours
		// untinted.
		background.color = image != null ? Color.white : Color.black;
		Show(hasProgressInformation, label);
	}

	private void Show(bool hasProgressInformation, string label)
	{
		IsLoading = true;
		labelText.text = label;
		// The bar is reset so a value from an earlier load does not show.
		progressBar.value = 0f;
		progressBar.gameObject.SetActive(hasProgressInformation);
		loadingScreen.SetActive(true);
		Debug.Log("Loading screen on: " + label);
	}

	public void UpdateLoadingProgress(float progress)
	{
		progressBar.value = progress;
	}

	public void StopLoading()
	{
		IsLoading = false;
		loadingScreen.SetActive(false);
		Debug.Log("Loading screen off");
	}
}
