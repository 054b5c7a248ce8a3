// Stand-in for mod.io's UI message system: queued notices kept in memory (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

namespace ModIO.UI
{
    public class MessageDisplayData
    {
        public enum Type
        {
            Info = 0,
            Warning = 2,
            Error = 3,
            INFO = Info,
            WARN = Warning
        }

        public string message;
    }

    public static class MessageSystem
    {
        public static readonly List<MessageDisplayData> queue = new List<MessageDisplayData>();

        public static void QueueMessage(MessageDisplayData.Type messageType, string message, float displayDuration = 0f)
        {
            // Type and displayDuration are dropped and nothing is shown, unlike mod.io's UI.
            queue.Add(new MessageDisplayData { message = message });
            Debug.Log($"[Message] {messageType}: {message}");
        }

        public static void ResetStandIn()
        {
            queue.Clear();
        }
    }
}
