// Stand-in for the Unity engine: Input keyboard keys (pressed and released by the host or a test).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_held.Add(key)) s_down.Add(key);
            else if (!pressed && s_held.Remove(key)) s_up.Add(key);
        }

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }

        public static void ResetStandIn() { s_held.Clear(); s_down.Clear(); s_up.Clear(); }
    }
}
