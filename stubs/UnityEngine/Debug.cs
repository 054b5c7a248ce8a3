// Stand-in for the Unity engine: Debug, ILogger and Logger (console lines and Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((logType == LogType.Log ? "[Log] " : logType == LogType.Warning ? "[Warning] " : "[Error] ") + text);
            Application.RaiseLog(text, "", logType);
        }

        public void LogException(Exception exception)
        {
            if (!logEnabled) return;
            string text = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("[Error] " + text);
            Application.RaiseLog(text, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class Debug
    {
        static readonly Logger s_logger = new Logger();
        public static ILogger unityLogger => s_logger;
        /// <summary>
        /// Fixed at true in this stub. In Unity it is false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) { s_logger.Log(LogType.Log, message); }
        public static void LogWarning(object message) { s_logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_logger.Log(LogType.Error, message); }
        public static void LogException(Exception exception) { s_logger.LogException(exception); }

        public static void ResetStandIn() { s_logger.logEnabled = true; }
    }
}
