using GameManagement;
using UnityEngine;

public class GearSelectionController : MonoBehaviourSingleton<GearSelectionController>
{
	// The gear selection state shows the loading screen until this menu's scene is up.
	private void Start()
	{
		GameStateMachine.Instance.StopLoading();
	}

	public void OnClose()
	{
		Debug.Log("Gear selection closed");
		gameObject.SetActive(false);
	}
}
