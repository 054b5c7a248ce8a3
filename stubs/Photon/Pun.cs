// Stand-in for Photon PUN components: PhotonView, MonoBehaviourPun(Callbacks), PhotonMessageInfo.
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        private int ownerActorNr;
        private Player owner;

        public int OwnerActorNr { get => ownerActorNr; internal set => (ownerActorNr, owner) = (value, PhotonNetwork.CurrentRoom?.GetPlayer(value)); }
        internal int InstantiationId;

        // Kept until the view is destroyed, also after its player left the room.
        public Player Owner => PhotonNetwork.CurrentRoom == null ? null
            : OwnerActorNr == 0 ? PhotonNetwork.MasterClient : owner;

        public bool IsMine => OwnerActorNr == 0 ? !PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient : OwnerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;
        public bool AmOwner => IsMine;
        public int ViewID => InstantiationId;
    }

    public struct PhotonMessageInfo
    {
        private readonly int timeInt;

        /// <summary>
        /// The player and view arguments are not kept, unlike PUN, whose PhotonMessageInfo exposes
        /// them as Sender and photonView.
        /// </summary>
        public PhotonMessageInfo(Player player, int timestamp, PhotonView view)
        {
            timeInt = timestamp;
        }

        public double SentServerTime => (uint)timeInt / 1000.0;
    }

    // Receives the room's events.
    public interface IPunRPCReceiver : IOnEventCallback
    {
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView => pvCache != null ? pvCache : (pvCache = GetComponentInParent<PhotonView>());
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IInRoomCallbacks, IMatchmakingCallbacks
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
    }
}
