/*
 * Activates only the category object whose name matches; a name that matches none hides every
 * category.
 */
using UnityEngine;

public class SettingsMenuController : MonoBehaviourSingleton<SettingsMenuController>
{
	public GameObject[] categories = new GameObject[0];
	public string currentCategory;

	public void SetCurrentCategory(string category)
	{
		currentCategory = category;
		foreach (GameObject c in categories)
		{
			c.SetActive(c.name == category);
		}
	}
}
