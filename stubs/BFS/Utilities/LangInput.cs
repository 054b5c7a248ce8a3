// Stand-in for the maker's key input helper (BFSUtilities.LangInput): keys read through the engine's Input.
using UnityEngine;

namespace BFSUtilities
{
    public static class LangInput
    {
        public static bool GetKey(KeyCode key) => Input.GetKey(key);
        public static bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
    }
}
