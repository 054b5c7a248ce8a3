// The start: does the engine's part (what the game's prefabs and assets would hold), then runs frames
// and presses the controller actions named on the command line, e.g. `dotnet run -- Start B`.
using System;
using System.Collections.Generic;
using BFS.ConsoleManagers.User;
using GameManagement;
using Rewired;
using Rewired.Integration.UnityUI;
using RootMotion.Dynamics;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main presses the actions through the joystick that Boot returns, and Report logs the state three
/// times: after start-up, after the presses, and after a stance notification and a popup are
/// raised.
/// </summary>
public static class Program
{
	/// <summary>
	/// Each argument is looked up as a public field of RewiredConsts.Action, so `Start B` presses
	/// Start, waits 30 frames, then presses B and waits 30 more.
	/// </summary>
	public static void Main(string[] args)
	{
		Joystick joystick = Boot();
		foreach (string action in args)
		{
			// GetField with only a name matches public fields case-sensitively, so an argument
			// must be spelled exactly like the field.
			var field = typeof(RewiredConsts.Action).GetField(action);
			// An unknown name is logged and skipped, so the remaining actions are still pressed.
			if (field == null)
			{
				Debug.LogWarning("Unknown controller action: " + action);
				continue;
			}
			Debug.Log("Pressing " + action);
			// The field's constant value is the action id, which TapButton takes as an int.
			joystick.TapButton((int)field.GetRawConstantValue());
			EngineHost.Frame(30);
		}
		// After the last press, 300 more frames run so loads and state changes can finish before
		// the state is reported.
		EngineHost.Frame(300);
		Report();
		// A stance notification and a popup are raised directly, and two frames run so the second
		// Report can find them shown.
		NotificationManager.Instance.ShowStanceNotification(SettingsManager.Instance.stance);
		PopupManager.EnquePopup("Session", "All controller actions were pressed.", localize: false);
		EngineHost.Frame(2);
		Report();
	}

	// Registers what the prefabs and assets hold, runs the start-up methods and the first 30 frames.
	public static Joystick Boot()
	{
		// The manager gets each prefab it needs; most are registered through Asset under a key and
		// handed over as references by that key.
		var manager = EngineHost.CreatePrefab("Master Prefab Manager").AddComponent<MasterPrefabManager>();
		manager.InputManagerPrefab = InputManager();
		manager.ConsoleManagerPrefab = EngineHost.CreatePrefab("Console Manager");
		manager.ConsoleManagerPrefab.AddComponent<ConsoleUserManager>();
		manager.TitleScreenPrefab = Asset("title-screen", TitleScreenPrefab());
		manager.ConsentManagerPrefab = Asset("consent-manager", EngineHost.CreatePrefab("Consent Manager"));
		manager.MusicPrefab = Asset("music", MusicPrefab());
		manager.MasterPrefab = Asset("master-prefab", World());
		// The manager object itself is registered under a Resources path, not through Asset.
		Resources.Add("Prefabs/Master Prefab Manager", manager.gameObject);
		// This is the key FontDatabase.Initialize loads.
		Addressables.Add("FontDatabase", ScriptableObject.CreateInstance<FontDatabase>());
		// The challenge database starts with empty lists of map challenges and tutorials.
		var challenges = ScriptableObject.CreateInstance<ChallengeDatabase>();
		challenges.MapChallenges = new List<MapChallenges>();
		challenges.Tutorials = new TutorialInfosList();
		Resources.Add("ChallengeDatabase", challenges);

		// The joystick is connected before the start-up methods run, and it is returned so Main
		// can tap buttons on it.
		Joystick joystick = ReInput.ConnectJoystick("Xbox Controller");
		// The start-up methods are looked up in the assembly that declares MasterPrefabManager.
		EngineHost.RunStartupMethods(typeof(MasterPrefabManager).Assembly);
		EngineHost.Frame(30);
		Report();
		return joystick;
	}

	/// <summary>
	/// Logs whether the world has spawned and the name of the current game state's type, or "none"
	/// when no state machine instance exists.
	/// </summary>
	static void Report()
	{
		string state = GameStateMachine.Instance != null ? GameStateMachine.Instance.CurrentState.GetType().Name : "none";
		Debug.Log($"World spawned: {MasterPrefabManager.IsMasterPrefabInstantiated}, game state: {state}");
		var popups = PopupManager.Instance;
		// The popup is checked with activeSelf, its own flag, while the notification is checked
		// with activeInHierarchy, which also requires its parents to be active.
		if (popups != null && popups.popup.activeSelf)
		{
			Debug.Log($"Popup shown: {popups.headerText.text} - {popups.contentText.text}");
		}
		var notifications = NotificationManager.Instance;
		if (notifications != null && notifications.NotificationRenderer.gameObject.activeInHierarchy)
		{
			Debug.Log($"Notification shown: {notifications.NotificationLabel.text}");
		}
	}

	/// <summary>
	/// Registers the prefab under the key and returns a reference naming the same key; for example
	/// "music" maps to the Music prefab.
	/// </summary>
	static AssetReferenceGameObject Asset(string key, GameObject prefab)
	{
		Addressables.Add(key, prefab);
		return new AssetReferenceGameObject(key);
	}

	/// <summary>
	/// The child is parented with worldPositionStays false, so its default local position, rotation
	/// and scale are kept relative to the parent.
	/// </summary>
	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		// Children created inactive start hidden; the popup, disconnect screen, pin and state
		// objects are built this way.
		child.SetActive(active);
		return child;
	}

	/// <summary>
	/// The component is added to a new child named `name`, not to the parent, and the component is
	/// returned.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

	/// <summary>
	/// The UI input module reads the Horizontal and Vertical axes and uses the A and B actions as
	/// submit and cancel, by their action names.
	/// </summary>
	static GameObject InputManager()
	{
		GameObject prefab = EngineHost.CreatePrefab("Rewired Input Manager");
		// The input module sits on the same child object as the EventSystem.
		var module = Add<EventSystem>(prefab, "EventSystem").gameObject.AddComponent<RewiredStandaloneInputModule>();
		(module.horizontalAxis, module.verticalAxis) = (nameof(RewiredConsts.Action.Horizontal), nameof(RewiredConsts.Action.Vertical));
		(module.submitButton, module.cancelButton) = (nameof(RewiredConsts.Action.A), nameof(RewiredConsts.Action.B));
		// The disconnect screen is an inactive child that the connection handler holds.
		prefab.AddComponent<ControllerConnectionHandler>().m_ShowDisconnectScreen = Child(prefab, "Disconnect Screen", false);
		return prefab;
	}

	/// <summary>
	/// The title screen prefab carries a TitleScreen and its own camera at (0, 2, -5).
	/// </summary>
	static GameObject TitleScreenPrefab()
	{
		GameObject prefab = EngineHost.CreatePrefab("Title Screen");
		prefab.AddComponent<TitleScreen>();
		Camera camera = Add<Camera>(prefab, "Title Camera");
		// The MainCamera tag is what Unity's Camera.main looks for.
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 2f, -5f);
		return prefab;
	}

	static GameObject MusicPrefab()
	{
		GameObject prefab = EngineHost.CreatePrefab("Music");
		// The music controller plays through an AudioSource on its own object.
		prefab.AddComponent<MusicController>().gameMusicSource = prefab.AddComponent<AudioSource>();
		return prefab;
	}

	/// <summary>
	/// Builds the master prefab that Boot registers as "master-prefab": a Managers child, the
	/// player, a UI child and the game state machine.
	/// </summary>
	static GameObject World()
	{
		GameObject world = EngineHost.CreatePrefab("Master Prefab");
		GameObject managers = Child(world, "Managers");
		managers.AddComponent<SettingsManager>();
		managers.AddComponent<LevelManager>();
		managers.AddComponent<EventManager>();
		managers.AddComponent<TrickManager>();
		// The challenge preview is a plain child transform under Managers.
		managers.AddComponent<ChallengeManager>().previewController = Child(managers, "Challenge Preview").transform;
		managers.AddComponent<UISounds>().audioSource = managers.AddComponent<AudioSource>();
		var tutorials = managers.AddComponent<TutorialManager>();
		tutorials.footControlTutorial = Add<FootControlTutorial>(managers, "Foot Control Tutorial");
		tutorials.footControlTutorial.tutorialControllerUI = ControllerUI(tutorials.footControlTutorial.gameObject);
		tutorials.exerciseController = Add<TutorialExerciseController>(managers, "Exercises");
		// The exit-tutorial confirmation starts inactive.
		tutorials.ExitTutorialConfirmation = Child(managers, "Exit Tutorial Confirmation", false);
		var notifications = Add<NotificationManager>(managers, "Notifications");
		// The notification renderer is a CanvasGroup on its own child, and its label and localizer
		// live on that same child.
		notifications.NotificationRenderer = Add<CanvasGroup>(notifications.gameObject, "Notification");
		notifications.NotificationLabel = notifications.NotificationRenderer.gameObject.AddComponent<TextMeshProUGUI>();
		notifications.NotificationLocalizer = notifications.NotificationRenderer.gameObject.AddComponent<I2.Loc.Localize>();
		var popups = Add<PopupManager>(managers, "Popups");
		// Header, content and close texts sit under the inactive Popup, and the countdown overlay
		// starts inactive as well; Report reads the header and content.
		popups.popup = Child(popups.gameObject, "Popup", false);
		popups.headerText = Add<TextMeshProUGUI>(popups.popup, "Header");
		popups.contentText = Add<TextMeshProUGUI>(popups.popup, "Content");
		popups.closeText = Add<TextMeshProUGUI>(popups.popup, "Close");
		popups.closeButtonOverlay = Child(popups.popup, "Countdown", false);
		popups.countdownText = popups.closeButtonOverlay.AddComponent<TextMeshProUGUI>();

		Player(world);
		GameObject ui = Child(world, "UI");
		// The state machine is a child of the world, and its TitleScreen is a separate TitleScreen
		// under UI, not the one in the title screen prefab.
		var machine = Add<GameStateMachine>(world, "Game State Machine");
		machine.TitleScreen = Add<TitleScreen>(ui, "Title Screen");
		machine.loadingScreenController = LoadingScreen(ui);
		// GetFields returns public fields. Each GameObject field gets an inactive UI child named
		// after the field, and each string field gets its own name as its value plus a scene
		// registered under that name. Fields of other types are left untouched.
		foreach (var field in typeof(GameStateMachine).GetFields())
		{
			if (field.FieldType == typeof(GameObject))
			{
				field.SetValue(machine, Child(ui, field.Name, false));
			}
			else if (field.FieldType == typeof(string))
			{
				// `scene` is declared inside the loop body, so each lambda captures its own name
				// rather than the last one.
				string scene = field.Name;
				field.SetValue(machine, scene);
				SceneManager.Add(scene, () =>
				{
					var root = new GameObject(scene);
					// Only the gear selector scene gets a GearSelectionController; every other
					// scene loads as an empty root object.
					if (scene == nameof(GameStateMachine.GearSelectorScene))
					{
						root.AddComponent<GearSelectionController>();
					}
				});
			}
		}
		// Each concrete GameState subclass in GameState's assembly gets a child under the machine
		// named after the type, for example PlayState or PauseState; abstract MenuGameState is
		// skipped.
		foreach (Type state in typeof(GameState).Assembly.GetTypes())
		{
			if (state.IsSubclassOf(typeof(GameState)) && !state.IsAbstract)
			{
				Child(machine.gameObject, state.Name).AddComponent(state);
			}
		}
		// The start state is the PlayState child; passing true also searches inactive children.
		machine.startState = machine.GetComponentInChildren<PlayState>(true);
		return world;
	}

	/// <summary>
	/// The controller UI gets left and right stick RectTransforms as children; it is built twice,
	/// once for the foot tutorial and once for the player's input controller.
	/// </summary>
	static TutorialControllerUI ControllerUI(GameObject parent)
	{
		var controllerUI = Add<TutorialControllerUI>(parent, "Controller UI");
		controllerUI.leftStick = Add<RectTransform>(controllerUI.gameObject, "Left Stick");
		controllerUI.rightStick = Add<RectTransform>(controllerUI.gameObject, "Right Stick");
		return controllerUI;
	}

	/// <summary>
	/// The skater and the board are child objects, while the controller, input, customizer,
	/// animation, camera and respawn parts sit on the Player root.
	/// </summary>
	static void Player(GameObject world)
	{
		GameObject root = Child(world, "Player");
		var player = root.AddComponent<PlayerController>();
		player.inputController = root.AddComponent<InputController>();
		player.inputController.tutControllerUI = ControllerUI(root);
		player.skaterController = Add<SkaterController>(root, "Skater");
		// The skater's transform, Rigidbody and Animator all belong to the Skater child.
		player.skaterController.skaterTransform = player.skaterController.transform;
		player.skaterController.skaterRigidbody = player.skaterController.gameObject.AddComponent<Rigidbody>();
		player.boardController = Add<BoardController>(root, "Board");
		player.boardController.boardTransform = player.boardController.transform;
		player.characterCustomizer = root.AddComponent<CharacterCustomizer>();
		player.characterCustomizer.boardParent = player.boardController.transform;
		player.animationController = root.AddComponent<AnimationController>();
		player.animationController.skaterAnim = player.skaterController.gameObject.AddComponent<Animator>();
		player.cameraController = root.AddComponent<CameraController>();
		Camera camera = Add<Camera>(root, "Player Camera");
		// This camera's transform becomes _actualCam, which SpectateState moves while following a
		// target.
		camera.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioListener>();
		player.cameraController._actualCam = camera.transform;
		player.respawn = root.AddComponent<Respawn>();
		player.respawn.bail = root.AddComponent<Bail>();
		player.respawn.behaviourPuppet = root.AddComponent<BehaviourPuppet>();
		// The pin is an inactive child, and only its transform is kept.
		player.respawn.pin = Child(root, "Pin", false).transform;
		player.tricksUI = Add<TricksUI>(root, "Tricks UI");
		player.tricksUI.trickText = player.tricksUI.gameObject.AddComponent<TextMeshProUGUI>();
		player.testControllerUI = Child(root, "Test Controller UI", false);
	}

	/// <summary>
	/// The loading screen starts inactive and holds a background, a label and a progress slider.
	/// </summary>
	static LoadingScreenController LoadingScreen(GameObject ui)
	{
		var loading = Add<LoadingScreenController>(ui, "Loading Screen Controller");
		loading.loadingScreen = Child(loading.gameObject, "Loading Screen", false);
		loading.background = Add<RawImage>(loading.loadingScreen, "Background");
		loading.labelText = Add<TextMeshProUGUI>(loading.loadingScreen, "Label");
		loading.progressBar = Add<Slider>(loading.loadingScreen, "Progress");
		return loading;
	}
}
