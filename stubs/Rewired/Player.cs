// Stand-in for Rewired's Player: action input read from the player's own state and its assigned controllers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        internal readonly InputState state = new InputState();

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        public bool isPlaying { get; set; } = true;
        public ControllerHelper controllers { get; }

        private IEnumerable<InputState> Sources => new[] { state }.Concat(controllers.Controllers.Select(c => c.state));

        public bool GetButton(int actionId) => Sources.Any(s => s.Get(actionId));
        public bool GetButtonDown(int actionId) => Sources.Any(s => s.Down(actionId));
        public bool GetButtonUp(int actionId) => Sources.Any(s => s.Up(actionId));
        public bool GetButton(string actionName) => GetButton(ReInput.GetActionId(actionName));
        public bool GetButtonDown(string actionName) => GetButtonDown(ReInput.GetActionId(actionName));
        public bool GetButtonUp(string actionName) => GetButtonUp(ReInput.GetActionId(actionName));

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
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName) => new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));

        public bool GetAnyButton() => Sources.Any(s => s.AnyHeld());
        public bool GetAnyButtonDown() => Sources.Any(s => s.AnyDown());

        // Stand-in device (host/tests): input given to this player directly, as from its keyboard map.
        // A press is seen from the next engine frame on (GetButtonDown in that frame only); TapButton holds for one frame.
        public void PressButton(int actionId) => state.Press(actionId);
        public void ReleaseButton(int actionId) => state.Release(actionId);
        public void TapButton(int actionId) => state.Tap(actionId);
        public void SetAxis(int actionId, float value) => state.SetAxis(actionId, value);

        // Players live for the whole run (callers cache them); a reset clears their input and controllers.
        internal void ResetStandIn()
        {
            state.Clear();
            controllers.Clear();
            isPlaying = true;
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
            public int joystickCount => Joysticks.Count;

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
            public bool ContainsController(Controller controller) => Controllers.Contains(controller);

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return Controllers.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
            }
        }
    }
}
