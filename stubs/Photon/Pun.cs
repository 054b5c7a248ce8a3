// Stand-in for Photon PUN components: PhotonView, MonoBehaviourPun(Callbacks), PhotonMessageInfo.
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        public int ViewID { get; set; }
        public int OwnerActorNr { get; internal set; }
        public object[] InstantiationData { get; set; }
        internal int InstantiationId;

        public Player Owner => PhotonNetwork.CurrentRoom == null ? null
            : OwnerActorNr == 0 ? PhotonNetwork.MasterClient : PhotonNetwork.CurrentRoom.GetPlayer(OwnerActorNr);

        public bool IsMine => OwnerActorNr == 0 ? !PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient : OwnerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;
        public bool AmOwner => IsMine;

        public void TransferOwnership(Player newOwner) => OwnerActorNr = newOwner.ActorNumber;
        public void TransferOwnership(int newOwnerId) => OwnerActorNr = newOwnerId;
    }

    public struct PhotonMessageInfo
    {
        private readonly int timeInt;
        public readonly Player Sender;
        public readonly PhotonView photonView;

        public PhotonMessageInfo(Player player, int timestamp, PhotonView view)
        {
            Sender = player;
            timeInt = timestamp;
            photonView = view;
        }

        public int SentServerTimestamp => timeInt;
        public double SentServerTime => (uint)timeInt / 1000.0;
    }

    public interface IPunRPCReceiver
    {
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView => pvCache != null ? pvCache : (pvCache = GetComponentInParent<PhotonView>());
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IInRoomCallbacks, IMatchmakingCallbacks, IConnectionCallbacks
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
    }
}
