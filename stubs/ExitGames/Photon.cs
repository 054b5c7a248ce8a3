// Stand-in for the Photon client library (ExitGames.Client.Photon): Hashtable, EventData, SendOptions.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public class EventData
    {
        public byte Code;
        public object CustomData;
        public int Sender;
    }

    public struct SendOptions
    {
        /// <summary>
        /// Carries no settings here, unlike Photon, where it sets reliable delivery.
        /// </summary>
        public static readonly SendOptions SendReliable = new SendOptions();
    }
}
