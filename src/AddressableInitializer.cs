/*
 * Runs Addressables initialization, reporting its progress on each poll to an optional callback,
 * then awaits the font database setup once Addressables is done.
 */
using System;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class AddressableInitializer
{
	public static async Task Initialize(Action<float> progressCallback)
	{
		AsyncOperationHandle handle = Addressables.InitializeAsync();
		while (!handle.IsDone)
		{
			progressCallback?.Invoke(handle.PercentComplete);
			await new WaitForUpdate();
		}
		await FontDatabase.Initialize();
	}
}
