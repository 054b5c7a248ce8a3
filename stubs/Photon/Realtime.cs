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
        public string UserId { get; }
        public bool IsMasterClient => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.MasterClientId == ActorNumber;

        public string NickName
        {
            get { return nickName; }
            // Only stored here; in Photon, setting the local player's NickName also sends it to
            // the room.
            set { nickName = value ?? ""; }
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class RoomInfo
    {
        public RoomInfo(string roomName, Hashtable roomProperties, int playerCount, int maxPlayers)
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
        public int MaxPlayers { get; }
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
    }

    /// <summary>
    /// Photon's MasterClient receiver group is absent here.
    /// </summary>
    public enum ReceiverGroup
    {
        Others = 0,
        All = 1
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
    }

    public interface IMatchmakingCallbacks
    {
        void OnJoinedRoom();
        void OnLeftRoom();
    }
}
