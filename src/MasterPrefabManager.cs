/*
 * Bootstraps objects that live for the whole session. A static hook creates this manager from
 * Resources before the first scene loads; Awake then creates the input and console managers
 * directly and the title screen, consent manager and music through Addressables, one after
 * another, all kept across scene loads. SpawnMasterPrefab swaps the title screen for the main game
 * prefab, and ReturnToTitleScreen goes back, which also happens when the primary console user
 * signs out. A coroutine removes the "[Debug Updater]" object at the end of the first frame.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using BFS.ConsoleManagers.User;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

public class MasterPrefabManager : MonoBehaviourSingleton<MasterPrefabManager>
{
	public AssetReferenceGameObject MasterPrefab;
	public AssetReferenceGameObject TitleScreenPrefab;
	public AssetReferenceGameObject ConsentManagerPrefab;
	public GameObject InputManagerPrefab;
	public AssetReferenceGameObject MusicPrefab;
	public GameObject ConsoleManagerPrefab;
	private bool _debugUpdaterRemoved;

	public static bool IsMasterPrefabInstantiated
	{
		get
		{
			return Instance != null && Instance.MasterPrefabInstance != null;
		}
	}

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void Initialize()
	{
		// A new manager is created when there is none or the existing one is disabled.
		if (m_Instance == null || !m_Instance.isActiveAndEnabled)
		{
			m_Instance = Instantiate(Resources.Load<GameObject>("Prefabs/Master Prefab Manager")).GetComponent<MasterPrefabManager>();
		}
	}

	public GameObject MasterPrefabInstance { get; private set; }

	public GameObject MusicInstance { get; private set; }

	public GameObject ConsentManagerInstance { get; private set; }

	public GameObject TitleScreenInstance { get; private set; }

	public GameObject InputManagerInstance { get; private set; }

    public GameObject ConsoleManagerInstance { get; private set; }

	private static ILogger logger = Debug.unityLogger;

	/// <summary>
	/// Awake is async void, so Unity resumes it after the first await and Start can run before the
	/// addressable prefabs exist. A failure in any step is logged and skips all later steps; if the
	/// title screen fails, consent manager and music are never created.
	/// </summary>
	protected override async void Awake()
	{
		base.Awake();

		Time.timeScale = 1.0f;

		DontDestroyOnLoad(gameObject);

		logger.logEnabled = Debug.isDebugBuild;

		try
		{
			Debug.Log("Instantiating Input Manager Prefab");
			InputManagerInstance = Instantiate(InputManagerPrefab);
			DontDestroyOnLoad(InputManagerInstance);

			Debug.Log("ConsoleManager Prefab");
			ConsoleManagerInstance = Instantiate(ConsoleManagerPrefab);
			DontDestroyOnLoad(ConsoleManagerInstance);
			// The Steam manager is attached to the console manager's object, so it shares that
			// object's lifetime.
			ConsoleManagerInstance.AddComponent<SteamManager>();

			Debug.Log("TitleScreen Prefab");
			TitleScreenInstance = await TitleScreenPrefab.InstantiateAsync();
			DontDestroyOnLoad(TitleScreenInstance);

			Debug.Log("ConsentManager Prefab");
			ConsentManagerInstance = await ConsentManagerPrefab.InstantiateAsync();
			DontDestroyOnLoad(ConsentManagerInstance);

			Debug.Log("Instantiating Music Prefab");
			MusicInstance = await MusicPrefab.InstantiateAsync();
			DontDestroyOnLoad(MusicInstance);
		}
		catch (Exception e)
		{
			Debug.LogError($"---Error instantiating prefabs: {e}");
		}
	}

	private void Start()
	{
		ConsoleUserManager.OnConsoleUsersSignedOut += OnConsoleUsersSignedOut;
		StartCoroutine(RemoveDebugUpdaterCoroutine());
	}

	private void OnConsoleUsersSignedOut(IConsoleUser[] a_SignedOutUsers)
	{
		// With no primary user left, the game returns to the title screen regardless of who signed
		// out; otherwise only the primary user's sign-out does.
		if (ConsoleUserManager.Instance.PrimaryUser == null)
		{
			ReturnToTitleScreen();
			return;
		}
		
		foreach (var user in a_SignedOutUsers)
		{
			Debug.LogError($"[PlayerLoginInfoManager] User :{user.UserDisplayName} has signed out");
			
			if (user == ConsoleUserManager.Instance.PrimaryUser)
			{
				ReturnToTitleScreen();
				return;
			}
		}
	}

	private IEnumerator RemoveDebugUpdaterCoroutine()
	{
		// The search is delayed to the end of the frame rather than done in Start.
		yield return new WaitForEndOfFrame();
		
		RemoveDebugUpdater();
	}

	private void RemoveDebugUpdater()
	{
		GameObject debugUpdater = GameObject.Find("[Debug Updater]");

		if (debugUpdater != null)
		{
			Destroy(debugUpdater);
			_debugUpdaterRemoved = true;
		}
	}
	
	public async Task SpawnMasterPrefab()
	{
		// The camera pose is captured before the game prefab spawns and reapplied afterwards
		// through the player's camera controller. A second call while the prefab exists only logs
		// and returns.
		var camTransform = Camera.main.transform;
		var camPosition = camTransform.position;
		var camRotation = camTransform.rotation;

		try
		{
			if (MasterPrefabInstance != null)
			{
				Debug.LogError("Called FinishedLogin while MasterPrefab instantiated");
				return;
			}

			MasterPrefabInstance = await MasterPrefab.InstantiateAsync();
			DontDestroyOnLoad(MasterPrefabInstance);

			if (TitleScreenInstance != null)
			{
				Addressables.ReleaseInstance(TitleScreenInstance);
			}

            PlayerController.Instance.cameraController.MoveCameraTo(camPosition, camRotation);
        }
		catch (Exception e)
		{
			Debug.LogError($"---Error in Finished Login: {e}");
		}
	}
	
	public async void ReturnToTitleScreen()
	{
		// A new title screen is created when the game prefab exists or no title screen is present,
		// then the game prefab instance is released through Addressables.
		if (MasterPrefabInstance != null || TitleScreenInstance == null)
		{
			TitleScreenInstance = await TitleScreenPrefab.InstantiateAsync();
			DontDestroyOnLoad(TitleScreenInstance);
		}

        if (MasterPrefabInstance != null)
        {
            Addressables.ReleaseInstance(MasterPrefabInstance);
        }
	}

    /// <summary>
    /// Resetting a level is the same as returning to the title screen.
    /// </summary>
    public void ResetLevel()
	{
		ReturnToTitleScreen();
	}
}
