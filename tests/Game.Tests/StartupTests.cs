/*
 * Tests the startup path of the game inside a hosted engine. They cover the master prefab manager
 * booting and spawning the title, consent and music, and login spawning the world. They also cover
 * returning to the title, level reset, sign-out, addressable initialization, controller disconnect
 * handling, the dpad wheel and platform-dependent hint text. Manager() and Handler() build the
 * shared setups, and each test advances the engine with Frames(n) before asserting, because
 * spawning, input and state changes land over later frames. Every engine log message is captured
 * in a per-test list so log-only behaviour can be checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BFS.ConsoleManagers.User;
using GameManagement;
using Rewired;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Xunit;
using Action = RewiredConsts.Action;

namespace Game.Tests
{
    public class StartupTests : EngineTest
    {
        /// <summary>
        /// Collects each message the engine logs, so SecondSpawnOnlyLogs can assert on a warning
        /// that has no other visible effect.
        /// </summary>
        readonly List<string> logs = new List<string>();

        public StartupTests()
        {
            // xUnit builds a new instance per test, so each test subscribes with its own empty
            // list.
            Application.logMessageReceived += (message, trace, type) => logs.Add(message);
        }

        /// <summary>
        /// Registers a prefab named after the key and returns a reference to that key, which is why
        /// spawned copies are named "title(Clone)" and so on.
        /// </summary>
        static AssetReferenceGameObject Asset(string key)
        {
            Addressables.Add(key, EngineHost.CreatePrefab(key));
            return new AssetReferenceGameObject(key);
        }

        // A manager whose title screen never logs in, so no world is spawned.
        static MasterPrefabManager Manager()
        {
            var prefab = EngineHost.CreatePrefab("Master Prefab Manager").AddComponent<MasterPrefabManager>();
            prefab.InputManagerPrefab = EngineHost.CreatePrefab("Input Manager");
            prefab.ConsoleManagerPrefab = EngineHost.CreatePrefab("Console Manager");
            prefab.TitleScreenPrefab = Asset("title");
            prefab.ConsentManagerPrefab = Asset("consent");
            prefab.MusicPrefab = Asset("music");
            prefab.MasterPrefab = Asset("world");
            // Registering at this Resources path lets the startup methods below find and create
            // the manager; five frames then let its spawning finish before Instance is read.
            Resources.Add("Prefabs/Master Prefab Manager", prefab.gameObject);
            EngineHost.RunStartupMethods(typeof(MasterPrefabManager).Assembly);
            Frames(5);
            return MasterPrefabManager.Instance;
        }

        [Fact]
        public void BootMakesManagersThenTitleConsentAndMusic()
        {
            // Time scale starts at 0 and a "[Debug Updater]" object is created, so the asserts can
            // show that boot restores the scale to 1 and removes that object.
            Time.timeScale = 0f;
            new GameObject("[Debug Updater]");
            MasterPrefabManager m = Manager();
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Input Manager(Clone)", m.InputManagerInstance.name);
            Assert.NotNull(m.ConsoleManagerInstance.GetComponent<SteamManager>());
            Assert.Equal(new[] { "title(Clone)", "consent(Clone)", "music(Clone)" }, new[] { m.TitleScreenInstance.name, m.ConsentManagerInstance.name, m.MusicInstance.name });
            Assert.Null(GameObject.Find("[Debug Updater]"));
            Assert.False(MasterPrefabManager.IsMasterPrefabInstantiated);
        }

        [Fact]
        public void ReturnToTitleWithoutWorldMakesTitleOnlyWhenNoneExists()
        {
            MasterPrefabManager m = Manager();
            GameObject title = m.TitleScreenInstance;
            // While a title screen exists, ReturnToTitleScreen must keep it. Once it is destroyed,
            // a second call must create a different one.
            m.ReturnToTitleScreen();
            Frames(2);
            Assert.Same(title, m.TitleScreenInstance);
            Object.Destroy(title);
            Frames(1);
            m.ReturnToTitleScreen();
            Frames(2);
            Assert.True(m.TitleScreenInstance != null && m.TitleScreenInstance != title);
        }

        [Fact]
        public void LoginSpawnsWorldAtTitleCameraAndEntersStartState()
        {
            Program.Boot();
            MasterPrefabManager m = MasterPrefabManager.Instance;
            Assert.True(MasterPrefabManager.IsMasterPrefabInstantiated);
            Assert.True(m.TitleScreenInstance == null);
            // After boot the world exists, the title is gone and the player's actual camera sits
            // at (0, 2, -5).
            Assert.Equal(new Vector3(0f, 2f, -5f), PlayerController.Instance.cameraController._actualCam.position);
            Assert.True(GameStateMachine.Instance.TitleScreen.finished);
            Assert.IsType<PlayState>(GameStateMachine.Instance.CurrentState);
        }

        [Fact]
        public void PadSubmitsSelectedUIInStartScene()
        {
            // Boot returns the pad used here. Tapping A with the toggle selected must switch it on
            // through the UI input path within two frames.
            Joystick pad = Program.Boot();
            var toggle = Add<UnityEngine.UI.Toggle>();
            EventSystem.current.SetSelectedGameObject(toggle.gameObject);
            pad.TapButton(Action.A);
            Frames(2);
            Assert.True(toggle.isOn);
        }

        [Fact]
        public void SecondSpawnOnlyLogs()
        {
            Program.Boot();
            GameObject world = MasterPrefabManager.Instance.MasterPrefabInstance;
            // The returned task is discarded. A second spawn must keep the same world, leave a
            // single GameStateMachine and only log the warning.
            _ = MasterPrefabManager.Instance.SpawnMasterPrefab();
            Frames(3);
            Assert.Same(world, MasterPrefabManager.Instance.MasterPrefabInstance);
            Assert.Single(Object.FindObjectsOfType<GameStateMachine>());
            Assert.Contains("Called FinishedLogin while MasterPrefab instantiated", logs);
        }

        [Fact]
        public void ResetLevelAndPrimarySignOutBringTitleBackThenDestroyWorld()
        {
            Program.Boot();
            MasterPrefabManager m = MasterPrefabManager.Instance;
            GameObject world = m.MasterPrefabInstance;
            m.ResetLevel();
            Frames(1);
            // `world == null` uses the engine's overloaded equality, so it is true once the old
            // world is destroyed even though the reference is still held.
            Assert.True(m.TitleScreenInstance != null && world == null);
            // Ten frames give the reset time to spawn a new world and leave the play state.
            Frames(10);
            world = m.MasterPrefabInstance;
            Assert.True(world != null && m.TitleScreenInstance == null);
            Assert.IsType<PlayState>(GameStateMachine.Instance.CurrentState);
            // Signing out a user other than the primary one must leave the world alone. Only the
            // primary user's sign-out brings the title back and destroys the world.
            ConsoleUserManager.Instance.SignOutUser(new DummyUser());
            Frames(2);
            Assert.True(world != null);
            ConsoleUserManager.Instance.SignOutUser(ConsoleUserManager.Instance.PrimaryUser);
            Frames(1);
            Assert.True(m.TitleScreenInstance != null && world == null);
        }

        [Fact]
        public void InitializerReportsProgressEachFrameUntilDoneThenLoadsFonts()
        {
            var fonts = ScriptableObject.CreateInstance<FontDatabase>();
            Addressables.Add("FontDatabase", fonts);
            var seen = new List<(float progress, int frame, bool fonts)>();
            // Each progress callback records the value, the frame and whether the font database is
            // already loaded. The expected run is 0, 1/3 and 2/3 on three different frames, with
            // fonts loaded only after the last report.
            Task task = AddressableInitializer.Initialize(p => seen.Add((p, Time.frameCount, FontDatabase.Instance == fonts)));
            Frames(6);
            Assert.True(task.IsCompleted);
            Assert.Equal(new[] { 0f, 1f / 3f, 2f / 3f }, seen.Select(s => s.progress));
            Assert.Equal(3, seen.Select(s => s.frame).Distinct().Count());
            Assert.DoesNotContain(seen, s => s.fonts);
            Assert.Same(fonts, FontDatabase.Instance);
        }

        // Player 0 has the given joysticks; the handler runs with a signed-in user and an active UI module.
        (RewiredStandaloneInputModule module, GameObject screen) Handler()
        {
            // The handler gets a fresh disconnect-screen object. After two frames the UI module
            // must be active and the screen hidden, which every disconnect test relies on as its
            // starting point.
            ConsoleUserManager.Instance.SignInPrimaryUser();
            var module = Add<EventSystem>().gameObject.AddComponent<RewiredStandaloneInputModule>();
            var handler = Add<ControllerConnectionHandler>();
            handler.m_ShowDisconnectScreen = new GameObject("Disconnect Screen");
            Frames(2);
            Assert.True(module.isActivated && !handler.m_ShowDisconnectScreen.activeSelf);
            return (module, handler.m_ShowDisconnectScreen);
        }

        [Fact]
        public void DisconnectShowsScreenAndPressingJoystickTakesOverAfterDelay()
        {
            // Three pads are connected before the handler starts. "Pad 2" is moved to player 1, so
            // player 0 keeps "Pad 1" and "Pad 3".
            Joystick lost = ReInput.ConnectJoystick("Pad 1"), pressing = ReInput.ConnectJoystick("Pad 2"), idle = ReInput.ConnectJoystick("Pad 3");
            ReInput.players.GetPlayer(1).controllers.AddController(pressing, true);
            var (module, screen) = Handler();
            ReInput.DisconnectJoystick(lost);
            Frames(1);
            Assert.True(screen.activeSelf && !module.isActivated);
            // Pressing A on player 1's pad hides the screen and makes that pad player 0's only
            // joystick. The UI module stays off and only comes back within the next twelve frames.
            pressing.TapButton(Action.A);
            Frames(1);
            Assert.False(screen.activeSelf);
            Assert.Equal(new[] { pressing }, ReInput.players.GetPlayer(0).controllers.Joysticks);
            Assert.False(module.isActivated);
            Frames(12);
            Assert.True(module.isActivated);
        }

        [Fact]
        public void DisconnectOfJoystickPlayerZeroDoesNotHoldIsIgnored()
        {
            ReInput.ConnectJoystick("Pad 1");
            Joystick other = ReInput.ConnectJoystick("Pad 2");
            // The disconnected pad belongs to player 1, so after two frames the screen stays
            // hidden and the module stays active.
            ReInput.players.GetPlayer(1).controllers.AddController(other, true);
            var (module, screen) = Handler();
            ReInput.DisconnectJoystick(other);
            Frames(2);
            Assert.True(!screen.activeSelf && module.isActivated);
        }

        [Fact]
        public void QuickDisconnectCancelsReEnable()
        {
            Joystick first = ReInput.ConnectJoystick("Pad 1");
            var (module, screen) = Handler();
            ReInput.DisconnectJoystick(first);
            Frames(1);
            // Connecting a new pad hides the screen within three frames. Disconnecting it again
            // must cancel the pending re-enable, so after thirty frames the screen is shown and
            // the module is still off.
            Joystick second = ReInput.ConnectJoystick("Pad 2");
            Frames(3);
            Assert.False(screen.activeSelf);
            ReInput.DisconnectJoystick(second);
            Frames(30);
            Assert.True(screen.activeSelf && !module.isActivated);
        }

        static VariableGraphic Graphic()
        {
            // SetTexts writes through graphic.text, so each graphic needs a TextMeshProUGUI
            // assigned.
            var graphic = Add<VariableGraphic>();
            graphic.text = graphic.gameObject.AddComponent<TextMeshProUGUI>();
            return graphic;
        }

        [Fact]
        public void DpadWheelReportsFirstPressedDirectionOfPrimaryPlayer()
        {
            var wheel = Add<DpadWheelController>();
            wheel.graphicUp = Graphic();
            wheel.graphicDown = Graphic();
            wheel.graphicLeft = Graphic();
            wheel.graphicRight = Graphic();
            wheel.SetTexts("Hi", "", "Left", "Right");
            Assert.Equal(new[] { "Hi", "", "Left", "Right" }, new[] { wheel.graphicUp, wheel.graphicDown, wheel.graphicLeft, wheel.graphicRight }.Select(g => g.text.text));
            // The empty text given for Down leaves that graphic inactive.
            Assert.False(wheel.graphicDown.gameObject.activeSelf);
            var seen = new List<DpadDirection>();
            wheel.onSelectedDirection += seen.Add;
            Joystick pad = ReInput.ConnectJoystick();
            // The wheel must follow the primary player, which here is player 0.
            Assert.Same(ReInput.players.GetPlayer(0), RewiredInput.PrimaryPlayer);
            // Tapping Right, Left and Down in one frame reports only Down. Tapping Right while
            // holding Left then reports only Left, so each batch yields one event.
            pad.TapButton(Action.DpadRight);
            pad.TapButton(Action.DpadLeft);
            pad.TapButton(Action.DpadDown);
            Frames(1);
            pad.TapButton(Action.DpadRight);
            pad.PressButton(Action.DpadLeft);
            Frames(3);
            Assert.Equal(new[] { DpadDirection.Down, DpadDirection.Left }, seen);
        }

        /// <summary>
        /// On PS4, Xbox One and Switch the text follows the platform whatever the pad's name. On
        /// Windows a "Sony DualShock 4" name gives PS and an Xbox pad gives Xbox, while on OSX a
        /// DualShock 4 still gives Xbox.
        /// </summary>
        [Theory]
        [InlineData(RuntimePlatform.PS4, "Xbox Controller", "PS")]
        [InlineData(RuntimePlatform.XboxOne, "DualShock 4", "Xbox")]
        [InlineData(RuntimePlatform.Switch, "Xbox Controller", "Switch")]
        [InlineData(RuntimePlatform.WindowsPlayer, "Sony DualShock 4", "PS")]
        [InlineData(RuntimePlatform.WindowsEditor, "Xbox Controller", "Xbox")]
        [InlineData(RuntimePlatform.OSXPlayer, "DualShock 4", "Xbox")]
        public void AdaptiveTextFollowsPlatformAndJoystickName(RuntimePlatform platform, string joystick, string expected)
        {
            Application.platform = platform;
            ReInput.ConnectJoystick(joystick);
            // The player's input controller is bound to the primary player, so the text can look
            // up the connected joystick.
            Add<PlayerController>().inputController = Add<InputController>();
            PlayerController.Instance.inputController.player = RewiredInput.PrimaryPlayer;
            var go = new GameObject("Hint");
            // The object stays inactive while the three texts are assigned. The result is read
            // right after SetActive(true) with no frame advanced, so the assertion depends on the
            // text being set during activation.
            go.SetActive(false);
            go.AddComponent<TextMeshProUGUI>();
            var text = go.AddComponent<AdaptiveControllerText>();
            text.XboxOneText = "Xbox";
            text.PS4Text = "PS";
            text.SwitchText = "Switch";
            go.SetActive(true);
            Assert.Equal(expected, go.GetComponent<TMP_Text>().text);
        }
    }
}
