using BFS.ConsoleManagers.User;
using GameManagement;
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
	public bool finished;
	private bool loggingIn;

	private void Update()
	{
		// Only the title screen spawned by the master prefab manager logs in; the world's own title
		// screen is marked finished by it.
		if (loggingIn || finished || MasterPrefabManager.IsMasterPrefabInstantiated || MasterPrefabManager.Instance.TitleScreenInstance != gameObject)
		{
			return;
		}

		loggingIn = true;
		ConsoleUserManager.Instance.SignInPrimaryUser(FinishLogin);
	}

	private async void FinishLogin(IConsoleUser user)
	{
		Debug.Log($"Logged in as {user.UserDisplayName}");
		await AddressableInitializer.Initialize(progress => Debug.Log($"Loading {progress:P0}"));
		await MasterPrefabManager.Instance.SpawnMasterPrefab();
		finished = true;
		if (GameStateMachine.Instance != null)
		{
			GameStateMachine.Instance.TitleScreen.finished = true;
		}
	}
}
