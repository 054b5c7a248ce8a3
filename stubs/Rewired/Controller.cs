// Stand-in for Rewired's controllers: a joystick device whose buttons and axes (by action id) the host or a test sets.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        internal readonly InputState state = new InputState();

        protected Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
        }

        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }

        public bool GetAnyButtonDown() => state.AnyDown();

        // Stand-in device (host/tests): the button mapped to an action; seen from the next engine frame on.
        public void PressButton(int actionId) => state.Press(actionId);
        public void ReleaseButton(int actionId) => state.Release(actionId);
        public void TapButton(int actionId) => state.Tap(actionId);
        public void SetAxis(int actionId, float value) => state.SetAxis(actionId, value);
    }

    public class Joystick : Controller
    {
        public Joystick(int id, string name) : base(id, name, ControllerType.Joystick)
        {
        }
    }

    // Button and axis values by action id, stepped by the engine's frames (Time.frameCount):
    // a change made during frame N (or between N and N + 1) is read from frame N + 1 on.
    internal sealed class InputState
    {
        private readonly Dictionary<int, (int down, int up)> buttons = new Dictionary<int, (int down, int up)>();
        private readonly Dictionary<int, float> axes = new Dictionary<int, float>();

        private static int Now => Time.frameCount;

        public void Press(int id)
        {
            if (!buttons.TryGetValue(id, out var b) || b.up >= 0)
            {
                buttons[id] = (Now + 1, -1);
            }
        }

        public void Release(int id)
        {
            if (buttons.TryGetValue(id, out var b) && b.up < 0)
            {
                buttons[id] = (b.down, Math.Max(Now + 1, b.down + 1));
            }
        }

        public void Tap(int id)
        {
            Press(id);
            Release(id);
        }

        public void SetAxis(int id, float value) => axes[id] = value;

        public void Clear()
        {
            buttons.Clear();
            axes.Clear();
        }

        public float Axis(int id) => axes.TryGetValue(id, out float v) ? v : 0f;
        public bool Get(int id) => buttons.TryGetValue(id, out var b) && Held(b);
        public bool Down(int id) => buttons.TryGetValue(id, out var b) && b.down == Now;
        public bool AnyHeld() => buttons.Values.Any(Held);
        public bool AnyDown() => buttons.Values.Any(b => b.down == Now);

        private static bool Held((int down, int up) b) => Now >= b.down && (b.up < 0 || Now < b.up);
    }
}
