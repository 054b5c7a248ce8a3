/*
 * Keeps one joystick assigned to Rewired player 0, using connection events and per-frame input.
 * While no joystick is assigned, it shows a disconnect screen and deactivates the UI input module.
 * Start waits for ReInput, subscribes to the three events and sets m_hasInit. Until then, Update
 * only ticks cooldowns. SetConnectedUIState is the single switch between the connected and
 * searching modes, and it keeps m_isDisconnectHidden and m_isLookingForController opposite. While
 * searching, Update assigns the first system-player joystick with a button pressed this frame. On
 * reconnect, UI input comes back after m_ReenableInputDelay real seconds.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerConnectionHandler : MonoBehaviour
{
  private const float m_ControllerConnectCooldown = 1f;
  private float m_curControllerConnectCooldown;
  private float m_timeSinceJoystickCheck;
  /// <summary>
  /// Interval is zero: the joystick check in Update runs on any frame with positive delta time.
  /// </summary>
  private const float m_timeCheckJoystickStateInterval = 0f;
  private float m_switchCheckTimer;
  private const float m_CheckSwitchControllerStateInterval = 2f;
  /// <summary>
  /// Seconds after a joystick is assigned before the connection check in Update may run again. The
  /// countdown uses m_curReconnectCooldown and unscaled time.
  /// </summary>
  private float m_reconnectCooldown = 1f;

  private Player m_SystemPlayer;
  private Player m_RewiredPlayer;

  [SerializeField] private float m_ReenableInputDelay = 0.2f;
  private bool m_hasInit = false;
  private bool m_isDisconnectHidden = true;
  private bool m_isLookingForController = false;
  private float m_curReconnectCooldown;
  private Joystick m_ActiveJoystick;
  public GameObject m_ShowDisconnectScreen;

  private bool m_isLookingForControllerFromApplet = false;
  private Coroutine m_enableInputRoutine;

  private void SetDisconnectScreenActive(bool a_State)
  {
    if (m_ShowDisconnectScreen != null && m_ShowDisconnectScreen.activeSelf != a_State)
    {
      m_ShowDisconnectScreen.SetActive(a_State);
    }
  }

  public IEnumerator Start()
  {
    while (!ReInput.isReady)
    {
      yield return null;
    }

    ReInput.ControllerConnectedEvent += ControllerConnectedEvent;
    ReInput.ControllerDisconnectedEvent += ControllerDisconnectedEvent;
    ReInput.ControllerPreDisconnectEvent += ControllerPreDisconnectEvent;

    m_timeSinceJoystickCheck = 0f;
    m_hasInit = true;
  }

  public void OnDestroy()
  {
    ReInput.ControllerConnectedEvent -= ControllerConnectedEvent;
    ReInput.ControllerDisconnectedEvent -= ControllerDisconnectedEvent;
    ReInput.ControllerPreDisconnectEvent -= ControllerPreDisconnectEvent;
  }

  private void Update()
  {
    // Until the console user manager reports a primary user, nothing runs, not even the cooldown
    // ticking.
    if (MonoBehaviourSingletonPersistent<BFS.ConsoleManagers.User.ConsoleUserManager>.Instance.PrimaryUser == null)
    {
      return;
    }

    if (m_curReconnectCooldown > 0f)
    {
      m_curReconnectCooldown -= Time.unscaledDeltaTime;
    }

    if (m_curControllerConnectCooldown > 0f)
    {
      m_curControllerConnectCooldown -= Time.unscaledDeltaTime;
    }

    if (!m_hasInit)
    {
      return;
    }

    bool newControllerGotPluggedIn = false;
    // ControllerDisconnectedEvent clears both players, so fetching them again here also flags a
    // change in controllers. That lets the search branch scan joysticks this frame even with no
    // button held.
    if (m_SystemPlayer == null)
    {
      m_SystemPlayer = ReInput.players.GetSystemPlayer();
      newControllerGotPluggedIn = true;
    }

    if (m_RewiredPlayer == null)
    {
      m_RewiredPlayer = ReInput.players.GetPlayer(0);
      newControllerGotPluggedIn = true;
    }

    if (m_isLookingForController)
    {
      if (m_SystemPlayer.GetAnyButton() || newControllerGotPluggedIn || ShouldTrackJoysticksFromPlayer)
      {
        IList<Joystick> l_SystemControllers = m_SystemPlayer.controllers.Joysticks;

        for (int i = 0; i < l_SystemControllers.Count; i++)
        {
          // GetAnyButtonDown matches only a joystick whose button went down this frame, so the
          // user picks a pad by pressing on it. The first match wins.
          if (l_SystemControllers[i].GetAnyButtonDown())
          {
            if (ShouldRemoveJoysticksFromPlayer)
            {
              // Clears player 0's joysticks first, so it ends up holding only the chosen joystick.
              m_RewiredPlayer.controllers.ClearControllersOfType(ControllerType.Joystick);
            }

            m_ActiveJoystick = l_SystemControllers[i];
            m_RewiredPlayer.controllers.AddController(l_SystemControllers[i], false);
            SetConnectedUIState(true);
            // Delays the next connection check by m_reconnectCooldown seconds.
            m_curReconnectCooldown = m_reconnectCooldown;
            break;
          }
        }
      }
    } // Verify that the controller is still connected
    else if (ShouldTrackJoysticksFromPlayer && m_curReconnectCooldown <= 0f)
    {
      m_timeSinceJoystickCheck += Time.unscaledDeltaTime;
      if (m_timeSinceJoystickCheck > m_timeCheckJoystickStateInterval)
      {
        m_timeSinceJoystickCheck = 0f;
        bool l_left = false;
        foreach (var controller in m_RewiredPlayer.controllers.Controllers)
        {
          if (controller.type == ControllerType.Joystick)
          {
            l_left = true;
            if (l_left)
            {
              break;
            }
          }
        }

        SetConnectedUIState(l_left);
      }
    }

    // Reasserts the screen state on every initialized frame so it matches m_isDisconnectHidden.
    SetDisconnectScreenActive(!m_isDisconnectHidden);
  }

  /// <summary>
  /// Started on reconnect. SetConnectedUIState stops it on a disconnect that comes before the delay
  /// ends, so a quick unplug does not reactivate UI input.
  /// </summary>
  private IEnumerator EnableInputAfterDelay()
  {
    yield return new WaitForSecondsRealtime(m_ReenableInputDelay);
    ReactivateUInput();
  }

  private void ReactivateUInput()
  {
    var inputModule = FindObjectOfType<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
    if (inputModule != null)
    {
      inputModule.ActivateModule();
    }

    m_curControllerConnectCooldown = m_ControllerConnectCooldown;
  }

  private void SetConnectedUIState(bool a_connectionState)
  {
    // Does nothing when the state is unchanged, so repeated disconnect events neither restart the
    // coroutine nor deactivate the module again.
    if (m_isDisconnectHidden != a_connectionState)
    {
      if (a_connectionState)
      {
        m_enableInputRoutine = this.StartCoroutine(EnableInputAfterDelay());
      }
      else
      {
        if (m_enableInputRoutine != null)
        {
          this.StopCoroutine(m_enableInputRoutine);
          m_enableInputRoutine = null;
        }
        var inputModule = FindObjectOfType<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
        if (inputModule != null)
        {
          inputModule.DeactivateModule();
        }
      }

      m_isDisconnectHidden = a_connectionState;
      m_isLookingForController = !a_connectionState;
      SetDisconnectScreenActive(!a_connectionState);
    }
  }

  /// <summary>
  /// A disconnect may have cleared player 0, so it is fetched again before use. While searching, a
  /// newly connected joystick replaces player 0's joysticks without waiting for a button press, and
  /// the UI is marked connected.
  /// </summary>
  private void ControllerConnectedEvent(ControllerStatusChangedEventArgs a_args)
  {
    if (m_RewiredPlayer == null)
    {
      m_RewiredPlayer = ReInput.players.GetPlayer(0);
    }

    if (a_args.controllerType == ControllerType.Joystick)
    {
      if (m_isLookingForController || ShouldTrackJoysticksFromPlayer)
      {
        if (ShouldRemoveJoysticksFromPlayer)
        {
          m_RewiredPlayer.controllers.ClearControllersOfType(ControllerType.Joystick);
        }

        m_RewiredPlayer.controllers.AddController(a_args.controllerType, a_args.controllerId, false);
        if (ShouldDisplayPopupOnAnyDisconnect)
        {
          SetConnectedUIState(true);
        }

        m_curReconnectCooldown = m_reconnectCooldown;
      }
    }
  }

  private void ControllerPreDisconnectEvent(ControllerStatusChangedEventArgs a_args)
  {
    // The pre-disconnect event comes before removal, while the controller can still be found on
    // player 0. So only a joystick that belongs to player 0 brings up the disconnect UI.
    if (a_args.controllerType == ControllerType.Joystick &&
        m_RewiredPlayer != null &&
        m_RewiredPlayer.controllers.GetController(a_args.controllerType, a_args.controllerId) != null)
    {
      if (ShouldDisplayPopupOnAnyDisconnect)
      {
        SetConnectedUIState(false);
      }
    }
  }

  private void ControllerDisconnectedEvent(ControllerStatusChangedEventArgs a_args)
  {
    if (a_args.controllerType == ControllerType.Joystick && m_RewiredPlayer != null)
    {
      if (m_RewiredPlayer.controllers.GetController(a_args.controllerType, a_args.controllerId) != null)
      {
        if (ShouldDisplayPopupOnAnyDisconnect)
        {
          SetConnectedUIState(false);
        }
      }

      if (ShouldTrackJoysticksFromPlayer)
      {
        m_RewiredPlayer.controllers.RemoveController(a_args.controllerType, a_args.controllerId);
      }
    }

    // Runs on any disconnect, joystick or not. Update fetches both players again next frame and
    // flags that as a new controller for the search branch.
    m_RewiredPlayer = null;
    m_SystemPlayer = null;
  }

  public static bool ShouldRemoveJoysticksFromPlayer
  {
    get
    {
      return true;
    }
  }

  public static bool ShouldTrackJoysticksFromPlayer => false;

  public bool ShouldDisplayPopupOnAnyDisconnect
  {
    get
    {
      return true;
    }
  }
}
