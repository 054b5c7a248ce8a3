// Stand-in for Rewired's ReInput: players, connected joysticks and their events; the device side is set by the host or a test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rewired
{
    public enum ControllerType
    {
        Joystick = 2
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType)
        {
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public int controllerId { get; }
        public ControllerType controllerType { get; }
    }

    public static class ReInput
    {
        public const int SystemPlayerId = 9999999;
        private const int PlayerCount = 4;
        private static readonly List<Joystick> joysticks = new List<Joystick>();
        private static List<Player> allPlayers;
        private static int lastJoystickId = -1;
        private static Dictionary<string, int> actionIds;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>
        /// Always true here; Rewired reports false until it has finished initializing.
        /// </summary>
        public static bool isReady => true;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();

        internal static List<Player> AllPlayers
        {
            get
            {
                if (allPlayers == null)
                {
                    allPlayers = new List<Player>();
                    // The players are fixed at ids 0 to 3 plus the system player, whereas Rewired
                    // builds its player list from its input manager's configuration.
                    for (int i = 0; i < PlayerCount; i++)
                    {
                        allPlayers.Add(new Player(i));
                    }
                    allPlayers.Add(new Player(SystemPlayerId));
                }
                return allPlayers;
            }
        }

        internal static List<Joystick> ConnectedJoysticks => joysticks;

        // Action ids by name: the constant names of RewiredConsts.Action (also with '_' read as a space).
        internal static int GetActionId(string actionName)
        {
            if (actionIds == null)
            {
                Type consts = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("RewiredConsts.Action")).FirstOrDefault(t => t != null);
                if (consts == null)
                {
                    return -1;
                }
                actionIds = new Dictionary<string, int>();
                foreach (FieldInfo field in consts.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
                {
                    actionIds[field.Name] = (int)field.GetRawConstantValue();
                    actionIds[field.Name.Replace('_', ' ')] = (int)field.GetRawConstantValue();
                }
            }
            return actionName != null && actionIds.TryGetValue(actionName, out int id) ? id : -1;
        }

        // Stand-in device (host/tests): plugs in a joystick; like Rewired's auto-assign it goes to player 0, then ControllerConnectedEvent is raised.
        public static Joystick ConnectJoystick(string name = "Gamepad")
        {
            var joystick = new Joystick(++lastJoystickId, name);
            joysticks.Add(joystick);
            players.GetPlayer(0).controllers.AddController(joystick, false);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.id, ControllerType.Joystick));
            return joystick;
        }

        // Stand-in device (host/tests): unplugs a joystick: ControllerPreDisconnectEvent (still assigned), removal from every player, ControllerDisconnectedEvent.
        public static void DisconnectJoystick(Joystick joystick)
        {
            var args = new ControllerStatusChangedEventArgs(joystick.id, ControllerType.Joystick);
            ControllerPreDisconnectEvent?.Invoke(args);
            foreach (Player player in AllPlayers)
            {
                player.controllers.RemoveController(joystick);
            }
            joysticks.Remove(joystick);
            ControllerDisconnectedEvent?.Invoke(args);
        }

        public static void ResetStandIn()
        {
            joysticks.Clear();
            foreach (Player player in AllPlayers)
            {
                player.ResetStandIn();
            }
            lastJoystickId = -1;
            ControllerConnectedEvent = null;
            ControllerPreDisconnectEvent = null;
            ControllerDisconnectedEvent = null;
        }

        public sealed class PlayerHelper
        {
            public Player GetPlayer(int playerId) => ReInput.AllPlayers.FirstOrDefault(p => p.id == playerId);
            public Player GetSystemPlayer() => GetPlayer(SystemPlayerId);
        }

        public sealed class ControllerHelper
        {
            public Joystick GetJoystick(int joystickId) => joysticks.FirstOrDefault(j => j.id == joystickId);

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                // Only joysticks can be found here, and the enum above has no keyboard or mouse
                // types; Rewired also returns keyboard and mouse controllers through this call.
                return controllerType == ControllerType.Joystick ? GetJoystick(controllerId) : null;
            }
        }
    }
}
