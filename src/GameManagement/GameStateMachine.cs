/*
 * Singleton MonoBehaviour that owns the current GameState, forwards Unity's Update and FixedUpdate
 * to it, and performs every transition. State components are found among its children by type. A
 * transition exits the old state, updates a back-navigation stack, runs an optional setup action
 * on the new state, enters it and raises change events. The class also holds the UI objects and
 * scene names that states toggle, wraps the loading screen and routes spectating. Static
 * initialization hooks let other code wait until the start state has been entered.
 */
using UnityEngine;
using UnityEngine.Events;
using LedgeAssist;
using ModIO.UI;
using SimpleProgressBar;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Cinemachine;
using BFS.DataPersistence.Settings;

namespace GameManagement
{
    public class GameStateMachine : MonoBehaviourSingleton<GameStateMachine>
    {
        /// <summary>
        /// This state is entered in Start with a null previous state. When it is left empty in the
        /// editor, OnValidate fills it with the first PlayState among the children, including
        /// inactive ones.
        /// </summary>
        public GameState startState;
        public GameObject SemiTransparentLayer;

        [Header("TitleScreen")]
        public TitleScreen TitleScreen;

        [Header("Loading Screen")]
        public LoadingScreenController loadingScreenController;

        [Header("Play")]
        public GameObject PlayObject;

        [Header("Pause")]
        public GameObject PauseObject;

        [Header("Replay")]
        public GameObject ReplayObject;
        public GameObject ReplayMenuObject;
        public GameObject ReplayDeleteDialog;

        [Header("Challenge Selection")]
        public GameObject SpotSelectionObject;

        [Header("Challenge System")]
        public GameObject ChallengePlayObject;
        public GameObject ChallengeSummaryObject;

        [Header("Map Editor")]
        public GameObject MapEditorObject;

        [Header("Level Selection")]
        public GameObject LevelSelectionObject;
        public GameObject CustomLevelInstructionObject;

        [Header("Gear Selection")]
        public string GearSelectorScene;

        [Header("Tutorial Replay Menus")]
        public GameObject TricksMenuObject;
        public GameObject TutorialFlowObject;
        public string TutorialReplayScene;

        [Header("TutorialMenu")]
        public GameObject TutorialMenuObject;

        [Header("Feet Control Tutorial")]
        public GameObject FeetControlTutorialObject;
        public string FeetControlTutorialScene;

        [Header("Settings")]
        public GameObject SettingsObject;

        [Header("Pin Movement")]
        public GameObject PinObject;

        [Header("WebLinks")]
        public GameObject WeblinksMenu;

        [Header("Mod.io")]
        public GameObject ModBrowserObject;

        [Header("Multiplayer")]
        public GameObject MultiplayerMenuObject;

        public bool allowPinMovement { get; set; } = true;
        public bool allowRespawn { get; set; } = true;

        /// <summary>
        /// These objects are switched on or off together by OnUpdatedUGCAvailability, first in
        /// Awake from SettingsManager.ShowUGC.
        /// </summary>
        public List<GameObject> UGCNeedingGameObjects = new List<GameObject>();


        /// <summary>
        /// Back-navigation history of state component references. A state is pushed when it is left
        /// and popped when it is returned to, and RequestPreviousState targets the top entry.
        /// </summary>
        Stack<GameState> stateNavigationStack = new Stack<GameState>();

        /// <summary>
        /// States of these types are never pushed when left, so going back skips them. For example,
        /// after Selection → ChallengePlay → ChallengeSummary, going back from the summary targets
        /// the state before ChallengePlay.
        /// </summary>
        List<Type> statesExcludedFromNavigationStack = new List<Type>()
        {
            typeof(FeetControlTutorialState),
            typeof(TutorialReplayState),
            typeof(ChallengePlayState),
            typeof(ChallengeSummaryState),
        };

        /// <summary>
        /// One event reports the state types and the other the component references. Both are
        /// raised after the new state's OnEnter, each inside its own try, so a throwing handler is
        /// logged and the transition still completes.
        /// </summary>
        public delegate void OnGameStateChangedEvent(Type prevState, Type newState);
        public delegate void OnGameStateChangedRefsEvent(GameState prevState, GameState newState);
        public event OnGameStateChangedEvent OnGameStateChanged;
        public event OnGameStateChangedRefsEvent OnGameStateChangedRefs;

        public static event Action OnInitialized;
        /// <summary>
        /// Becomes true in Start right after the start state's OnEnter and just before
        /// OnInitialized fires. It is not reset in this class.
        /// </summary>
        public static bool IsInitialized { get; internal set; } = false;
        /// <summary>
        /// Runs the action at once if initialization has already happened; otherwise it registers a
        /// listener that runs once. A null action throws ArgumentNullException.
        /// </summary>
        public static void ExcecuteOnceInitialized(Action action)
        {
            if (action == null) throw new ArgumentNullException();
            if (IsInitialized) action?.Invoke();
            else
            {
                // The variable is declared before the lambda so the lambda can capture it and
                // remove exactly this delegate from the event after running.
                Action onInitializedListener = null;
                onInitializedListener = () =>
                {
                    action?.Invoke();
                    OnInitialized -= onInitializedListener;
                };
                OnInitialized += onInitializedListener;
            }
        }
        /// <summary>
        /// This is the state before the latest transition. Awake sets it from CurrentState, which
        /// is still null at that point.
        /// </summary>
        public GameState LastState { get; private set; }
        public GameState CurrentState { get; private set; }
        public bool IsLoading => loadingScreenController.IsLoading;

        public bool allowMapEditor => false;

        void OnValidate()
        {
            if(startState == null)
            {
                startState = GetComponentInChildren<PlayState>(true);
            }
        }


        /// <summary>
        /// DontDestroyOnLoad keeps this object and its child state components alive across scene
        /// loads. The start state is only assigned here, and Start calls its OnEnter.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            DontDestroyOnLoad(gameObject);

            LastState = CurrentState;
            CurrentState = startState;

            OnUpdatedUGCAvailability(SettingsManager.ShowUGC);
            OnUpdatedMPAvailability(!SettingsManager.MPRestriction);
        }

        void Start()
        {
            // The previous state is null here, so the start state's OnEnter must accept null.
            CurrentState.OnEnter(null);

            IsInitialized = true;
            if (OnInitialized != null)
            {
                // Each listener is invoked separately, so one that throws is logged with its
                // target class and the rest still run. GetInvocationList returns a copy, which
                // lets self-removing listeners from ExcecuteOnceInitialized unsubscribe during
                // this loop.
                foreach (var listener in OnInitialized.GetInvocationList())
                {
                    try
                    {
                        listener?.DynamicInvoke(Array.Empty<System.Object>());
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Error invoking OnInitialized event. Target Class: {listener?.Target?.GetType()?.Name ?? "null"}, Error: {e}");
                    }

                }
            }

            // A DummyUser as the primary user triggers a queued warning about Steam not running.
            if (BFS.ConsoleManagers.User.ConsoleUserManager.Instance.PrimaryUser is BFS.ConsoleManagers.User.DummyUser)
            {
                MessageSystem.QueueMessage(MessageDisplayData.Type.WARN, "Steam is not initialised on your machine. If you want to login with Steam, please make sure steam is running in the background.", 6f);
            }
        }

        void Update()
        {
            CurrentState.OnUpdate();
        }

        void FixedUpdate()
        {
            CurrentState.OnFixedUpdate();
        }

        public void ExitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Steps back through the navigation stack, waiting out any loading screen after each step,
        /// then requests PlayState. Stack enumeration runs from top to bottom, so Last() is the
        /// oldest entry, and the loop runs only while that entry isn't a PlayState. For example,
        /// with Settings current and stack [Pause, Play], the loop is skipped and PlayState is
        /// requested directly. If the stack empties while the current state isn't PlayState, Last()
        /// throws InvalidOperationException.
        /// </summary>
        public async Task RequestTransitionBackToPlayState()
        {
            while(!(CurrentState is PlayState) && !(stateNavigationStack.Last() is PlayState))
            {
                RequestPreviousState();

                // Wait while in loading screen after transition
                if (IsLoading)
                    await new WaitWhile(() => IsLoading);
            }

            RequestTransitionTo<PlayState>();

            // wait while loading scene
            if(IsLoading)
                await new WaitWhile(() => IsLoading);
        }

        /// <summary>
        /// This overload always passes a non-null wrapper action. As a result, requesting the
        /// current state through it re-runs that state's OnExit and OnEnter even when no action was
        /// given, as in RequestTransitionBackToPlayState while already in PlayState.
        /// </summary>
        public void RequestTransitionTo<T>(Action<T> transitionAction = null) where T: GameState
        {
            RequestTransitionTo(typeof(T), false, state => { if (state is T match && transitionAction != null) transitionAction(match); });
        }


        /// <summary>
        /// Resolves a type to its state component. A request for the current type is handled here
        /// before the title-screen check in the GameState overload. A type not derived from
        /// GameState, or one with no matching child, is logged and ignored.
        /// </summary>
        public void RequestTransitionTo(Type requestedState, bool alwaysAddToNavStack = false, Action<GameState> transitionAction = null)
        {
            string currentStateName = CurrentState.GetType().Name;
            string requestedStateTypeName = requestedState.Name;
            if (CurrentState.GetType() == requestedState)
            {
                Debug.LogWarning("Already in GameState: " + requestedStateTypeName);
                if (transitionAction != null)
                {
                    CurrentState.OnExit(CurrentState);
                    transitionAction(CurrentState);
                    CurrentState.OnEnter(CurrentState);
                }

                return;
            }

            if (!requestedState.IsSubclassOf(typeof(GameState)))
            {
                Debug.LogError("Requested State is not a subclass of GameState!!");
                return;
            }

            // The search includes inactive children and returns the first match.
            var newState = GetComponentInChildren(requestedState, true) as GameState;

            if (newState == null)
            {
                Debug.LogError("Could not find Instance of " + requestedStateTypeName);
                return;
            }

            RequestTransitionTo(newState, alwaysAddToNavStack, transitionAction);
        }

        /// <summary>
        /// For one-argument calls, C# overload resolution picks this method over the overload with
        /// optional parameters.
        /// </summary>
        public void RequestTransitionTo(GameState requestedState)
        {
            RequestTransitionTo(requestedState, false, null);
        }

        public void RequestTransitionTo(GameState requestedState, bool alwaysAddToNavStack = false, Action<GameState> transitionAction = null)
        {
            // Every transition through this overload is refused until the title screen reports
            // finished.
            if(!GameStateMachine.Instance.TitleScreen.finished)
            {
                Debug.LogError("Can't change GameState while TitleScren not finished yet.");
                return;
            }

            if (requestedState == null)
            {
                Debug.LogError("Requested GameState is null");
                return;
            }

            if (CurrentState == requestedState)
            {
                Debug.LogWarning("Already in GameState: " + requestedState.GetType().Name);
                if(transitionAction != null)
                {
                    CurrentState.OnExit(CurrentState);
                    transitionAction(CurrentState);
                    CurrentState.OnEnter(CurrentState);
                }
                return;
            }

            // The current state can veto the move here. Nothing has changed yet, so a refusal
            // leaves the stack and the state unchanged.
            if (!CurrentState.CanDoTransitionTo(requestedState))
            {
                Debug.LogWarning("Cant transition from state " + CurrentState?.GetType()?.Name + " to " + requestedState.GetType().Name);
                return;
            }

            GameState prevState = CurrentState;
            // OnExit runs before the stack and CurrentState change, so inside it CurrentState is
            // still the old state and nextState is the target.
            CurrentState.OnExit(requestedState);
            
            // ClearNavStackOnEnter wipes the history and takes precedence over the push and pop
            // branches below.
            if(requestedState.ClearNavStackOnEnter)
            {
                stateNavigationStack.Clear();
            }
            else if(CurrentState == requestedState)
            {
                Debug.Log("Transition from GameState to itself: " + requestedState.name);
                // Don't add to nav stack
            }
            else if (stateNavigationStack.Count > 0 && stateNavigationStack.Peek() == requestedState
                && alwaysAddToNavStack == false)
            {
                Debug.Log("Going back a state");
                stateNavigationStack.Pop();
            }
            else if(statesExcludedFromNavigationStack.Contains(prevState.GetType()) == false)
            {
                stateNavigationStack.Push(prevState);
            }


            // The setup action runs after the old state's OnExit and before the new state's
            // OnEnter, so values it sets, such as SpectateState.initialTarget, are in place when
            // OnEnter reads them. An exception from it is logged and the transition continues.
            if (transitionAction != null)
            {
                try
                {
                    transitionAction(requestedState);
                }
                catch(Exception e)
                {
                    Debug.LogError("Error in transition Action: " + e);
                }
            }

            LastState = CurrentState;
            CurrentState = requestedState;
            // On this path the previous state passed to OnEnter is the old state, never null.
            CurrentState.OnEnter(prevState);

            try
            {
                this.OnGameStateChanged?.Invoke(prevState?.GetType(), requestedState.GetType());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            try
            {
                this.OnGameStateChangedRefs?.Invoke(prevState, this.CurrentState);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // Whenever PlayState is entered while MusicController.StartedMusic is false, the auto
            // initial tutorial flag is cleared and PlayGameMusic is scheduled through Invoke after
            // 4 seconds.
            if(!MusicController.StartedMusic && requestedState is PlayState)
            {
                TutorialManager.Instance.isAutoInitialTutorial = false;
                MusicController.Instance.Invoke("PlayGameMusic", 4.0f);
            }

            Debug.Log("GameState Transition " + LastState.GetType().Name + " -> " + CurrentState.GetType().Name);
        }

        internal void OnUpdatedUGCAvailability(bool available)
        {
            this.UGCNeedingGameObjects.ForEach((GameObject go) => go.SetActive(available));
        }

        internal void OnUpdatedMPAvailability(bool available)
        {
        }

        /// <summary>
        /// This overload colours the loading screen; the overload below shows an image instead.
        /// </summary>
        public void StartLoading(bool hasProgressInformation, Color color, string label = "Loading")
        {
            loadingScreenController.StartLoading(hasProgressInformation, color, label);
        }

        public void StartLoading(bool hasProgressInformation = false, Texture2D image = null, string label = "Loading")
        {
            loadingScreenController.StartLoading(hasProgressInformation, image, label);
        }

        public void UpdateLoadingProgress(float progress)
        {
            loadingScreenController.UpdateLoadingProgress(progress);
        }

        public void StopLoading()
        {
            loadingScreenController.StopLoading();
        }
        public void Spectate(Vector3 position, Quaternion rotation)
        {
            Spectate((spec) => spec.SetCameraTransform(position, rotation));
        }

        /// <summary>
        /// Picks the first spectatable player. If there is none, it queues an info message and does
        /// not transition.
        /// </summary>
        void Spectate(Action<SpectateState> transitionAction = null)
        {
            var player = MultiplayerManager.Instance.GetFirstSpectatablePlayer();
            if(player == null)
            {
                MessageSystem.QueueMessage(MessageDisplayData.Type.INFO, "No spectatable Player found!", 3);
                return;
            }

            Spectate(player, transitionAction);
        }

        public void Spectate(NetworkPlayerController target, Vector3 position, Quaternion rotation)
        {
            Spectate(target, (spec) => spec.SetCameraTransform(position, rotation));
        }

        /// <summary>
        /// Passing a null target skips both target checks and enters SpectateState with a null
        /// initialTarget, unlike the private overload, which looks for a player first.
        /// </summary>
        public void Spectate() => Spectate(null, null);
        /// <summary>
        /// Refuses the local player and players that can't be spectated right now. When already
        /// spectating, the existing SpectateState gets Spectate(target, true) and the action, with
        /// no transition. Otherwise SpectateState is requested, with the target and action applied
        /// before its OnEnter.
        /// </summary>
        public void Spectate(NetworkPlayerController target, Action<SpectateState> transitionAction = null)
        {
            if(target != null && target.IsLocal)
            {
                Debug.LogError("Error can't spectate yourself");
                return;
            }

            if(target != null && !target.CanBeSpectated())
            {
                MessageSystem.QueueMessage(MessageDisplayData.Type.INFO, $"Can't spectate {target.NickName} right now. Try again later.", 0f);
                return;
            }

            var prevState = MonoBehaviourSingleton<GameStateMachine>.Instance.CurrentState;
            var prevSpectateState = prevState as SpectateState;
            if (prevSpectateState != null)
            {
                prevSpectateState.Spectate(target, true);
                transitionAction?.Invoke(prevSpectateState);
                return;
            }

            RequestTransitionTo<SpectateState>((spec) => {
                spec.initialTarget = target;
                transitionAction?.Invoke(spec);
            });
        }

        /// <summary>
        /// Targets the top of the stack without popping it; RequestTransitionTo sees that state on
        /// top and pops it as a move back. With an empty stack, it logs an error and falls back to
        /// PlayState unless already in it.
        /// </summary>
        public void RequestPreviousState()
        {
            if(stateNavigationStack.Count == 0)
            {
                Debug.LogError("No Previous State");
                if(CurrentState is PlayState == false)
                {
                    RequestPlayState();
                }
                return;
            }

            RequestTransitionTo(stateNavigationStack.Peek());
        }

        public void RequestWebLinksMenuState()
        {
            RequestTransitionTo(typeof(WebLinksMenuState));
        }

        public void RequestModBrowserState()
        {
            // With UGC restricted, the restriction reason is shown as a warning and no transition
            // happens.
            if(SettingsManager.UGCRestriction)
            {
                MessageSystem.QueueMessage(MessageDisplayData.Type.WARN, SettingsManager.UGCRestrictionReason, 3f);
                return;
            }

            RequestTransitionTo(typeof(ModBrowserState));
        }

        public void RequestTutorialReplayState()
        {
            RequestTransitionTo(typeof(TutorialReplayState));
        }

        public void RequestTutorialMenuState()
        {
            RequestTransitionTo(typeof(TutorialMenuState));
        }

        public void RequestFeetControlTutorialState()
        {
            RequestTransitionTo(typeof(FeetControlTutorialState));
        }

        public void RequestSettingsState()
        {
            RequestTransitionTo(typeof(SettingsState));
        }

        public void RequestReplayEditorState()
        {
            RequestTransitionTo(typeof(ReplayState));
        }

        public void RequestReplayMenuState()
        {
            RequestTransitionTo(typeof(ReplayMenuState));
        }

        public void RequestReplayMenuStateOutOfStorage()
        {
            // Even when ReplayMenuState is already on top of the stack, this pushes the current
            // state instead of popping, so going back returns to the state that made this call.
            RequestTransitionTo(typeof(ReplayMenuState), alwaysAddToNavStack: true);
        }

        public void RequestPlayState()
        {
            RequestTransitionTo(typeof(PlayState));
        }

        public void RequestPauseState()
        {
            RequestTransitionTo(typeof(PauseState));
        }

        public void RequestGearSelectionState()
        {
            RequestTransitionTo(typeof(GearSelectionState));
        }

        public void RequestLevelSelectionState()
        {
            RequestTransitionTo(typeof(LevelSelectionState));
        }

        public void RequestMapEditorState()
        {
            RequestTransitionTo(typeof(MapEditorGameState));
        }

        public void RequestChallengeSelectionState()
        {
            RequestTransitionTo(typeof(ChallengeSelectionState));
        }

        public void RequestChallengePlayState()
        {
            RequestTransitionTo(typeof(ChallengePlayState));
        }

        public void RequestChallengeSummaryState()
        {
            RequestTransitionTo(typeof(ChallengeSummaryState));
        }

        public void RequestMultiplayerMenuState()
        {
            // With multiplayer restricted, the restriction reason is shown as a warning and no
            // transition happens.
            if (SettingsManager.MPRestriction)
            {
                MessageSystem.QueueMessage(MessageDisplayData.Type.WARN, SettingsManager.MPRestrictionReason, 3f);
                return;
            }

            RequestTransitionTo(typeof(MultiplayerMenuState));
        }
    }
}
