/*
 * Tests the game state machine end to end on the engine host. Most tests Boot the whole game,
 * keeping the returned joystick and the machine, then request states directly or tap pad buttons
 * through Press, which also advances two frames. Checks cover the current state, active UI
 * objects, scene loading and side effects such as time scale, camera and pin positions, challenge
 * data and queued messages; states that load a scene need a few frames first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BFS.ConsoleManagers.User;
using GameManagement;
using ModIO.UI;
using Photon.Pun;
using Rewired;
using SkaterXL.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class GameStatesTests : EngineTest
    {
        Joystick pad;
        GameStateMachine sm;

        /// <summary>
        /// Must run before pad, sm or Press are used; tests that never call it leave both fields
        /// null.
        /// </summary>
        void Boot()
        {
            pad = Program.Boot();
            sm = GameStateMachine.Instance;
        }

        void Press(int action)
        {
            pad.TapButton(action);
            Frames(2);
        }

        [Fact]
        public void MachineEntersStartStateThenMovesOnRequest()
        {
            Add<ConsoleUserManager>();
            var machineObject = new GameObject("Game State Machine");
            // Unity defers Awake and OnEnable for components on an inactive object, so the machine
            // starts only after its fields and child states are in place.
            machineObject.SetActive(false);
            var machine = machineObject.AddComponent<GameStateMachine>();
            machine.TitleScreen = Add<TitleScreen>();
            // With finished false the title screen blocks requests, as
            // RefusedAndRepeatedTransitions shows.
            machine.TitleScreen.finished = true;
            machine.SemiTransparentLayer = new GameObject("Layer");
            machine.PauseObject = new GameObject("Pause");
            machine.SettingsObject = new GameObject("Settings");
            machine.startState = Add<PauseState>(parent: machineObject);
            // A second child state gives the request below a SettingsState to move to.
            Add<SettingsState>(parent: machineObject);
            machineObject.SetActive(true);
            Frames();

            Assert.IsType<PauseState>(machine.CurrentState);
            Assert.True(machine.PauseObject.activeSelf);

            // No frame passes before the checks, so this transition completes within the call.
            machine.RequestTransitionTo(typeof(SettingsState));

            Assert.IsType<SettingsState>(machine.CurrentState);
            Assert.False(machine.PauseObject.activeSelf);
            Assert.True(machine.SettingsObject.activeSelf);
        }

        [Fact]
        public void StartPausesAndResumesGameWithMusic()
        {
            Boot();
            var changes = new List<string>();
            // OnGameStateChanged passes state types, hence .Name, while OnGameStateChangedRefs
            // passes the entered state components.
            sm.OnGameStateChanged += (from, to) => changes.Add(from.Name + ">" + to.Name);
            var entered = new List<GameState>();
            sm.OnGameStateChangedRefs += (from, to) => entered.Add(to);
            Assert.IsType<PlayState>(sm.CurrentState);
            Assert.True(sm.PlayObject.activeSelf);

            // Pausing shows the pause UI and semi-transparent layer and sets the time scale to
            // zero.
            Press(RewiredConsts.Action.Start);
            Assert.IsType<PauseState>(sm.CurrentState);
            Assert.True(sm.PauseObject.activeSelf && sm.SemiTransparentLayer.activeSelf);
            Assert.Equal(0f, Time.timeScale);

            Press(RewiredConsts.Action.Start);
            Assert.IsType<PlayState>(sm.CurrentState);
            Assert.False(sm.PauseObject.activeSelf);
            Assert.Equal(new[] { "PlayState>PauseState", "PauseState>PlayState" }, changes);
            // One entry per transition: the pause state, then the play state now current.
            Assert.Equal(new[] { sm.GetComponentInChildren<PauseState>(), sm.CurrentState }, entered);
            Assert.False(MusicController.StartedMusic);
            int plays = 0;
            // Counts only log lines sent after this handler is attached.
            Application.logMessageReceived += (m, s, t) => plays += m == "Playing game music" ? 1 : 0;
            Press(RewiredConsts.Action.Start);
            Press(RewiredConsts.Action.Start);
            // After a second pause and resume and 250 frames, the music line must have appeared
            // exactly once.
            Frames(250);
            Assert.Equal(1, plays);
        }

        [Fact]
        public void ChallengeSelectionPlayAndSummary()
        {
            Boot();
            var player = PlayerController.Instance;
            var cam = player.cameraController._actualCam;
            var listener = Camera.main.GetComponent<AudioListener>();
            // Pin and camera positions set before challenge selection must be restored on leaving
            // it, although they are zeroed meanwhile.
            player.respawn.pin.position = Vector3.one;
            cam.position = new Vector3(1, 2, 3);
            sm.RequestChallengeSelectionState();
            Assert.True(sm.SpotSelectionObject.activeSelf && !sm.PlayObject.activeSelf);
            // The listener uses Dynamic velocity updates during selection and Auto after it.
            Assert.Equal(AudioVelocityUpdateMode.Dynamic, listener.velocityUpdateMode);
            player.respawn.pin.position = cam.position = Vector3.zero;
            Press(RewiredConsts.Action.Start);
            Assert.IsType<PlayState>(sm.CurrentState);
            Assert.Equal(Vector3.one, player.respawn.pin.position);
            Assert.Equal(new Vector3(1, 2, 3), cam.position);
            Assert.Equal(AudioVelocityUpdateMode.Auto, listener.velocityUpdateMode);
            Assert.False(sm.SpotSelectionObject.activeSelf);

            // One temp file serves as replay file for all three infos.
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 7 });
            var running = new ChallengeInfo { replayFilePath = file };
            var other = new ChallengeInfo { replayFilePath = file };
            other.Load();
            var tutorial = new TutorialInfo { replayFilePath = file };
            tutorial.Load();
            TutorialManager.Instance.exerciseController.currentTutorial = tutorial;
            ChallengeDatabase.Instance.Tutorials.Add(tutorial);
            ChallengeDatabase.Instance.MapChallenges.Add(new MapChallenges { challengeCategories = new ChallengeCategories(new[] { new ChallengeCategory { regularChallenges = new ChallengeList(new[] { running, other }) } }) });
            // Entering challenge play must load the running challenge's replay and drop the data
            // of the other map challenge, loaded above, while the current tutorial keeps its data.
            ChallengeManager.Instance.StartChallenge(running);
            sm.RequestChallengePlayState();
            Assert.True(sm.ChallengePlayObject.activeSelf);
            Assert.NotNull(running.ReplayData);
            Assert.Null(other.ReplayData);
            Assert.NotNull(tutorial.ReplayData);
            // Start leads to the summary; the running challenge stays current there and after
            // playing it again.
            Press(RewiredConsts.Action.Start);
            Assert.IsType<ChallengeSummaryState>(sm.CurrentState);
            Assert.True(sm.ChallengeSummaryObject.activeSelf && !sm.ChallengePlayObject.activeSelf);
            Assert.Same(running, ChallengeManager.Instance.currentChallenge);
            sm.RequestChallengePlayState();
            Assert.True(sm.ChallengePlayObject.activeSelf && !sm.ChallengeSummaryObject.activeSelf);
            Press(RewiredConsts.Action.Start);
            Assert.Same(running, ChallengeManager.Instance.currentChallenge);
            // Returning to free play clears the current challenge.
            sm.RequestPlayState();
            Assert.Null(ChallengeManager.Instance.currentChallenge);
            File.Delete(file);
        }

        [Fact]
        public void GearSelectionLoadsSceneAndRestoresCamera()
        {
            Boot();
            var cam = PlayerController.Instance.cameraController._actualCam;
            cam.position = new Vector3(4, 5, 6);
            // Loading is reported at once and the play UI is already off; three frames later the
            // gear scene is loaded.
            sm.RequestGearSelectionState();
            Assert.True(sm.IsLoading);
            Assert.False(sm.PlayObject.activeSelf);
            Frames(3);
            Assert.True(SceneManager.GetSceneByName(sm.GearSelectorScene).isLoaded);
            Assert.False(sm.IsLoading);
            var light = Add<Light>();
            cam.position = Vector3.zero;
            // Going back must disable the Light made meanwhile, restore the camera saved on entry
            // and show the play UI; the scene unloads two frames later.
            sm.RequestPreviousState();
            Assert.IsType<PlayState>(sm.CurrentState);
            Assert.Equal(new Vector3(4, 5, 6), cam.position);
            Assert.False(light.enabled);
            Assert.True(sm.PlayObject.activeSelf);
            Assert.False(sm.IsLoading);
            Frames(2);
            Assert.False(SceneManager.GetSceneByName(sm.GearSelectorScene).isLoaded);
        }

        [Fact]
        public void FeetControlTutorialSwapsControllerUI()
        {
            Boot();
            var input = PlayerController.Instance.inputController;
            var own = input.tutControllerUI;
            // Pausing before the tutorial scene has loaded must leave the input's own controller
            // UI in place.
            sm.RequestFeetControlTutorialState();
            sm.RequestPauseState();
            Frames(3);
            Assert.Same(own, input.tutControllerUI);
            sm.RequestPlayState();
            // Entered from play, the tutorial object shows and notifications hide at once; after
            // the scene loads, its controller UI replaces the input's own.
            sm.RequestFeetControlTutorialState();
            Assert.True(sm.FeetControlTutorialObject.activeSelf);
            Assert.True(NotificationManager.Instance.Hidden);
            Frames(3);
            Assert.True(SceneManager.GetSceneByName(sm.FeetControlTutorialScene).isLoaded);
            Assert.Same(TutorialManager.Instance.footControlTutorial.tutorialControllerUI, input.tutControllerUI);
            Assert.True(sm.PlayObject.activeSelf);
            // Full left-stick X input moves the tutorial left-stick graphic to anchored x 20 after
            // one frame.
            pad.SetAxis(RewiredConsts.Action.LeftStickX, 1f);
            Frames();
            Assert.Equal(new Vector2(20f, 0f), input.tutControllerUI.leftStick.anchoredPosition);
            // Pausing swaps the input's own controller UI back and shows notifications again.
            sm.RequestPauseState();
            Assert.Same(own, input.tutControllerUI);
            Assert.False(sm.FeetControlTutorialObject.activeSelf);
            Assert.False(NotificationManager.Instance.Hidden);
            sm.RequestPreviousState();
            Assert.IsType<PlayState>(sm.CurrentState);
            var player = PlayerController.Instance;
            Assert.IsType<PlayerState_Riding>(player.playerSM.CurrentState);
            // Back in play while riding, RT held and A pressed must give a z velocity equal to
            // pushForce to three decimals and a forward vector with positive x.
            pad.SetAxis(RewiredConsts.Action.LeftStickX, 0f);
            pad.SetAxis(RewiredConsts.Action.RT, 1f);
            Press(RewiredConsts.Action.A);
            Assert.Equal(player.pushForce, player.skaterController.skaterRigidbody.velocity.z, 3);
            Assert.True(player.skaterController.skaterTransform.forward.x > 0f);
        }

        [Fact]
        public void NavigationStackPushesPopsAndSkipsExcludedStates()
        {
            Boot();
            sm.RequestPauseState();
            sm.RequestSettingsState();
            sm.RequestPreviousState();
            Assert.IsType<PauseState>(sm.CurrentState);
            // Tutorial replay is skipped when backing out: previous from settings returns to
            // pause.
            sm.RequestTutorialReplayState();
            sm.RequestSettingsState();
            sm.RequestPreviousState();
            Assert.IsType<PauseState>(sm.CurrentState);

            sm.RequestReplayMenuState();
            sm.RequestReplayEditorState();
            // The replay menu opened out of storage from the editor backs out to the editor state.
            sm.RequestReplayMenuStateOutOfStorage();
            sm.RequestPreviousState();
            Assert.IsType<ReplayState>(sm.CurrentState);
            sm.RequestReplayMenuState();
            sm.RequestPreviousState();
            Assert.IsType<PauseState>(sm.CurrentState);

            // After a request for play, previous stays in play rather than returning to settings.
            sm.RequestSettingsState();
            sm.RequestPlayState();
            sm.RequestPreviousState();
            Assert.IsType<PlayState>(sm.CurrentState);
        }

        [Fact]
        public void PreviousStateWithEmptyStackFallsBackToPlay()
        {
            Boot();
            // Deactivating first makes the clone start inactive, so its setup runs on activation
            // with settings as start; true lets GetComponentInChildren find the inactive child.
            sm.gameObject.SetActive(false);
            sm.startState = sm.GetComponentInChildren<SettingsState>(true);
            var copy = UnityEngine.Object.Instantiate(sm.gameObject).GetComponent<GameStateMachine>();
            copy.gameObject.SetActive(true);
            Frames();
            Assert.IsType<SettingsState>(copy.CurrentState);
            Assert.True(copy.SettingsObject.activeSelf);
            // With nothing to go back to, previous falls back to play, and the new state must
            // point at the clone, not the original.
            copy.RequestPreviousState();
            Assert.IsType<PlayState>(copy.CurrentState);
            Assert.Same(copy, copy.CurrentState.StateMachine);
            Assert.False(copy.SettingsObject.activeSelf);
        }

        [Fact]
        public void RefusedAndRepeatedTransitions()
        {
            Boot();
            sm.TitleScreen.finished = false;
            sm.RequestPauseState();
            Assert.IsType<PlayState>(sm.CurrentState);
            sm.TitleScreen.finished = true;

            var pause = sm.GetComponentInChildren<PauseState>();
            // Limiting pause's private availableTransitions to play turns the settings request
            // below into a no-op.
            typeof(GameState).GetField("availableTransitions", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(pause, new GameState[] { sm.GetComponentInChildren<PlayState>() });
            sm.RequestPauseState();
            sm.RequestSettingsState();
            Assert.Same(pause, sm.CurrentState);
            sm.RequestPlayState();
            Assert.IsType<PlayState>(sm.CurrentState);

            var input = PlayerController.Instance.inputController;
            // Requesting the current state does nothing, so the play object switched off by hand
            // stays off.
            sm.PlayObject.SetActive(false);
            sm.RequestPlayState();
            Assert.False(sm.PlayObject.activeSelf);
            var seen = new List<bool>();
            // The generic request with a callback re-enters play anyway: the callback runs once,
            // before controls are re-enabled.
            sm.RequestTransitionTo<PlayState>(s => seen.Add(input.controlsActive));
            Assert.Equal(new[] { false }, seen);
            Assert.True(sm.PlayObject.activeSelf && input.controlsActive);
        }

        [Fact]
        public void ExcecuteOnceInitializedRunsAtStartOrAtOnce()
        {
            // Relies on EngineTest clearing the init state: the action waits for boot, then later
            // actions run at once, 1 + 10 = 11.
            int runs = 0;
            GameStateMachine.ExcecuteOnceInitialized(() => runs++);
            Assert.Equal(0, runs);
            Boot();
            Assert.Equal(1, runs);
            GameStateMachine.ExcecuteOnceInitialized(() => runs += 10);
            Assert.Equal(11, runs);
        }

        [Fact]
        public void EveryRequestReachesItsState()
        {
            Boot();
            // Challenge play needs a started challenge first, as
            // ChallengePlayBacksOutWithoutChallengeAndStopsWhenLeft shows.
            var requests = new (Action, Type)[]
            {
                (sm.RequestWebLinksMenuState, typeof(WebLinksMenuState)), (sm.RequestModBrowserState, typeof(ModBrowserState)),
                (sm.RequestTutorialReplayState, typeof(TutorialReplayState)), (sm.RequestTutorialMenuState, typeof(TutorialMenuState)),
                (sm.RequestFeetControlTutorialState, typeof(FeetControlTutorialState)), (sm.RequestSettingsState, typeof(SettingsState)),
                (sm.RequestReplayEditorState, typeof(ReplayState)), (sm.RequestReplayMenuState, typeof(ReplayMenuState)),
                (sm.RequestReplayMenuStateOutOfStorage, typeof(ReplayMenuState)), (sm.RequestPauseState, typeof(PauseState)),
                (sm.RequestGearSelectionState, typeof(GearSelectionState)), (sm.RequestLevelSelectionState, typeof(LevelSelectionState)),
                (sm.RequestMapEditorState, typeof(MapEditorGameState)), (sm.RequestChallengeSelectionState, typeof(ChallengeSelectionState)),
                (sm.RequestChallengeSummaryState, typeof(ChallengeSummaryState)), (sm.RequestMultiplayerMenuState, typeof(MultiplayerMenuState)),
                (sm.Spectate, typeof(SpectateState)), (() => sm.RequestTransitionTo<PinMovementState>(), typeof(PinMovementState)),
                (() => { ChallengeManager.Instance.StartChallenge(new ChallengeInfo()); sm.RequestChallengePlayState(); }, typeof(ChallengePlayState)),
            };
            foreach (var (request, state) in requests)
            {
                request();
                Frames(3);
                Assert.IsType(state, sm.CurrentState);
                sm.RequestSettingsState();
                // With no scene loading after three frames, going back returns an already
                // completed task; BackToPlayWaitsOutLoading shows the pending case.
                Assert.True(sm.RequestTransitionBackToPlayState().IsCompleted);
                Assert.IsType<PlayState>(sm.CurrentState);
            }

            // With both restrictions set, both requests are refused and the two reasons must be
            // the last queued messages, in order.
            SettingsManager.UGCRestriction = SettingsManager.MPRestriction = true;
            sm.RequestModBrowserState();
            sm.RequestMultiplayerMenuState();
            Assert.IsType<PlayState>(sm.CurrentState);
            Assert.Equal(new[] { SettingsManager.UGCRestrictionReason, SettingsManager.MPRestrictionReason },
                MessageSystem.queue.Skip(MessageSystem.queue.Count - 2).Select(m => m.message));
        }

        [Fact]
        public void ChallengePlayBacksOutWithoutChallengeAndStopsWhenLeft()
        {
            Boot();
            // Without a running challenge the request is refused and pause stays current.
            sm.RequestPauseState();
            sm.RequestChallengePlayState();
            Assert.IsType<PauseState>(sm.CurrentState);
            Assert.False(sm.ChallengePlayObject.activeSelf);

            ChallengeManager.Instance.StartChallenge(new ChallengeInfo());
            sm.RequestChallengePlayState();
            Assert.True(sm.ChallengePlayObject.activeSelf);
            // Leaving challenge play for settings clears the current challenge, unlike the
            // summary; two back steps then reach play.
            sm.RequestSettingsState();
            Assert.Null(ChallengeManager.Instance.currentChallenge);
            sm.RequestPreviousState();
            sm.RequestPreviousState();
            Assert.IsType<PlayState>(sm.CurrentState);
        }

        [Fact]
        public void ChallengeCountsPerStance()
        {
            ChallengeInfo Challenge(bool done) => new ChallengeInfo { IsChallengeCompleted = done };
            var map = new MapChallenges { challengeCategories = new ChallengeCategories(new[]
            {
                new ChallengeCategory { regularChallenges = new ChallengeList(new[] { Challenge(true), Challenge(false) }), goofyChallenges = new ChallengeList(new[] { Challenge(true) }) },
                new ChallengeCategory { goofyChallenges = new ChallengeList(new[] { Challenge(false), Challenge(false) }) },
            }) };
            // Regular: 2 challenges, 1 done, as the second category's unset list adds none. Goofy:
            // 1 done plus 2 open gives 3 and 1. (Stance)2 counts both: 5 and 2.
            Assert.Equal((2, 1), (map.ChallengeCount(Stance.Regular), map.CompletedChallengeCount(Stance.Regular)));
            Assert.Equal((3, 1), (map.ChallengeCount(Stance.Goofy), map.CompletedChallengeCount(Stance.Goofy)));
            Assert.Equal((5, 2), (map.ChallengeCount((Stance)2), map.CompletedChallengeCount((Stance)2)));
        }

        [Fact]
        public void SpectateRefusesOwnPlayerAndNoTarget()
        {
            Boot();
            // Both spectate requests leave the machine in play, and the last queued message
            // reports no spectatable player.
            Add<MultiplayerManager>();
            sm.Spectate(Add<PhotonView>().gameObject.AddComponent<NetworkPlayerController>());
            sm.Spectate(Vector3.one, Quaternion.identity);
            Assert.IsType<PlayState>(sm.CurrentState);
            Assert.Equal("No spectatable Player found!", MessageSystem.queue.Last().message);
        }

        [Fact]
        public void BackToPlayWaitsOutLoading()
        {
            Boot();
            sm.RequestTutorialReplayState();
            // The state switches at once, but the task completes only three frames later; the
            // scene unloads two frames after that.
            var back = sm.RequestTransitionBackToPlayState();
            Assert.IsType<PlayState>(sm.CurrentState);
            Assert.False(back.IsCompleted);
            Frames(3);
            Assert.True(back.IsCompleted);
            Assert.False(sm.TutorialFlowObject.activeSelf);
            Frames(2);
            Assert.False(SceneManager.GetSceneByName(sm.TutorialReplayScene).isLoaded);
        }
    }
}
