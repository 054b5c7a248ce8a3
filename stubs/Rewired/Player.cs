// Stand-in for Rewired's Player: action input read from the player's own state and its assigned controllers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        internal readonly InputState state = new InputState();

        public Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public ControllerHelper controllers { get; }

        private IEnumerable<InputState> Sources => new[] { state }.Concat(controllers.Controllers.Select(c => c.state));

        public bool GetButton(int actionId) => Sources.Any(s => s.Get(actionId));
        public bool GetButtonDown(int actionId) => Sources.Any(s => s.Down(actionId));
        public bool GetButtonDown(string actionName) => GetButtonDown(ReInput.GetActionId(actionName));

        public float GetAxis(int actionId)
        {
            float value = 0f;
            foreach (InputState source in Sources)
            {
                float v = source.Axis(actionId);
                if (Mathf.Abs(v) > Mathf.Abs(value))
                {
                    value = v;
                }
            }
            return value;
        }

        public float GetAxis(string actionName) => GetAxis(ReInput.GetActionId(actionName));
        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName) => new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));

        public bool GetAnyButton() => Sources.Any(s => s.AnyHeld());

        // Stand-in device (host/tests): input given to this player directly, as from its keyboard map.
        // A tap is seen in the next engine frame only (GetButtonDown in that frame).
        public void TapButton(int actionId) => state.Tap(actionId);

        // Players live for the whole run (callers cache them); a reset clears their input and controllers.
        internal void ResetStandIn()
        {
            state.Clear();
            controllers.Clear();
        }

        public sealed class ControllerHelper
        {
            private readonly Player player;
            private readonly List<Controller> assigned = new List<Controller>();

            internal ControllerHelper(Player player)
            {
                this.player = player;
            }

            public IEnumerable<Controller> Controllers => player.id == ReInput.SystemPlayerId ? ReInput.ConnectedJoysticks.ToList<Controller>() : assigned.ToList();
            public IList<Joystick> Joysticks => Controllers.OfType<Joystick>().ToList();

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null)
                {
                    return;
                }
                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.AllPlayers)
                    {
                        if (other != player)
                        {
                            other.controllers.RemoveController(controller);
                        }
                    }
                }
                if (!assigned.Contains(controller))
                {
                    assigned.Add(controller);
                }
            }

            public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers)
            {
                AddController(ReInput.controllers.GetController(controllerType, controllerId), removeFromOtherPlayers);
            }

            internal void Clear() => assigned.Clear();
            public bool RemoveController(Controller controller) => assigned.Remove(controller);
            public bool RemoveController(ControllerType controllerType, int controllerId) => assigned.Remove(GetController(controllerType, controllerId));
            public void ClearControllersOfType(ControllerType controllerType) => assigned.RemoveAll(c => c.type == controllerType);

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return Controllers.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
            }
        }
    }
}
