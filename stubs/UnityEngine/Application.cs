// Stand-in for the Unity engine: Application and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, PS4 = 25, XboxOne = 27, Switch = 32
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool isPlaying => true;
        static string s_persistentDataPath;
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null) s_persistentDataPath = Path.Combine(Path.GetTempPath(), "PersistentData-" + Environment.ProcessId);
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        /// <summary>
        /// This only sends OnApplicationQuit to scripts and the process keeps running, whereas
        /// Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            PlayerLoop.SendToAll("OnApplicationQuit");
        }

        public static void ResetStandIn()
        {
            logMessageReceived = null;
            platform = RuntimePlatform.WindowsPlayer;
        }
    }
}
