// Stand-in for the Unity engine: Input keyboard keys (pressed and released by the host or a test).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Return = 13, KeypadEnter = 271 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_held.Add(key)) s_down.Add(key);
            else if (!pressed) s_held.Remove(key);
        }

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        internal static void EndFrame() { s_down.Clear(); }

        public static void ResetStandIn() { s_held.Clear(); s_down.Clear(); }
    }
}
