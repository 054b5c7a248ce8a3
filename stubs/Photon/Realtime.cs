// Stand-in for Photon Realtime: players, rooms, event options and callback interfaces of the local room.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        private string nickName = "";

        public Player(int actorNumber, string nickName, string userId)
        {
            ActorNumber = actorNumber;
            this.nickName = nickName ?? "";
            UserId = userId;
        }

        public int ActorNumber { get; internal set; }
        public string UserId { get; internal set; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsLocal => PhotonNetwork.LocalPlayer == this;
        public bool IsMasterClient => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.MasterClientId == ActorNumber;

        public string NickName
        {
            get { return nickName; }
            set { nickName = value ?? ""; }
        }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var kv in propertiesToSet)
            {
                CustomProperties[kv.Key] = kv.Value;
            }
            if (PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.Players.ContainsKey(ActorNumber))
            {
                PhotonNetwork.Dispatch<IInRoomCallbacks>(c => c.OnPlayerPropertiesUpdate(this, propertiesToSet));
            }
            return true;
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class RoomInfo
    {
        public RoomInfo(string roomName, Hashtable roomProperties, int playerCount = 0, int maxPlayers = 0)
        {
            Name = roomName;
            if (roomProperties != null)
            {
                foreach (var kv in roomProperties)
                {
                    CustomProperties[kv.Key] = kv.Value;
                }
            }
            playerCountListed = playerCount;
            MaxPlayers = maxPlayers;
        }

        private readonly int playerCountListed;
        public string Name { get; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public int MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public virtual int PlayerCount => playerCountListed;
    }

    public class Room : RoomInfo
    {
        public Room(string roomName, Hashtable roomProperties, int maxPlayers) : base(roomName, roomProperties, 0, maxPlayers)
        {
        }

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int MasterClientId { get; internal set; }
        public override int PlayerCount => Players.Count;

        public Player GetPlayer(int id)
        {
            return Players.TryGetValue(id, out Player player) ? player : null;
        }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var kv in propertiesToSet)
            {
                CustomProperties[kv.Key] = kv.Value;
            }
            PhotonNetwork.Dispatch<IInRoomCallbacks>(c => c.OnRoomPropertiesUpdate(propertiesToSet));
            return true;
        }
    }

    public enum ReceiverGroup
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }

    public enum EventCaching
    {
        DoNotCache = 0,
        AddToRoomCache = 4,
        AddToRoomCacheGlobal = 5,
        RemoveFromRoomCache = 6
    }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();
        public EventCaching CachingOption;
        public ReceiverGroup Receivers;
        public int[] TargetActors;
    }

    public enum DisconnectCause
    {
        None = 0,
        DisconnectByClientLogic = 13
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnJoinedRoom();
        void OnLeftRoom();
    }

    public interface IConnectionCallbacks
    {
        void OnDisconnected(DisconnectCause cause);
    }
}
