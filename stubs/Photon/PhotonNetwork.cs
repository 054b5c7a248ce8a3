// Stand-in for Photon PUN: PhotonNetwork as one local in-process room on this machine (no server, no network).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        private static Player localPlayer;
        private static readonly List<object> callbackTargets = new List<object>();
        private static int lastActorNumber;
        private static int lastViewId;

        public static Player LocalPlayer => localPlayer ?? (localPlayer = new Player(-1, "", "local"));
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static bool IsMasterClient => InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;
        public static Player MasterClient => InRoom ? CurrentRoom.GetPlayer(CurrentRoom.MasterClientId) : null;
        /// <summary>
        /// Local unscaled time in milliseconds (2.5 s gives 2500), not the server clock that PUN
        /// reports.
        /// </summary>
        public static int ServerTimestamp => (int)Math.Round(UnityEngine.Time.unscaledTime * 1000.0);
        public static double Time => (uint)ServerTimestamp / 1000.0;

        // Stand-in (host/tests): the other players of the room, who receive each event the local player raises.
        public static event Action<EventData> OthersReceived;

        public static void AddCallbackTarget(object target)
        {
            if (!callbackTargets.Contains(target))
            {
                callbackTargets.Add(target);
            }
        }

        public static void RemoveCallbackTarget(object target)
        {
            callbackTargets.Remove(target);
        }

        internal static void Dispatch<T>(Action<T> call)
        {
            foreach (object target in callbackTargets.ToArray())
            {
                if (target is T callback && !(target is UnityEngine.Object obj && obj == null) && callbackTargets.Contains(target))
                {
                    call(callback);
                }
            }
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom)
            {
                return false;
            }
            // The local copy reaches the callbacks at once, inside this call, whereas PUN delivers
            // events when its network loop dispatches incoming messages.
            Deliver(LocalPlayer.ActorNumber, eventCode, eventContent, raiseEventOptions);
            OthersReceived?.Invoke(new EventData { Code = eventCode, CustomData = eventContent, Sender = LocalPlayer.ActorNumber });
            return true;
        }

        // Stand-in (host/tests): an event raised by another player of the room (or by the server with actor 0), delivered at once.
        public static void RaiseEventAs(int senderActorNumber, byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions)
        {
            Deliver(senderActorNumber, eventCode, eventContent, raiseEventOptions);
        }

        private static void Deliver(int sender, byte code, object content, RaiseEventOptions options)
        {
            int local = LocalPlayer.ActorNumber;
            bool toLocal;
            if (options.Receivers == ReceiverGroup.All)
            {
                toLocal = true;
            }
            else
            {
                toLocal = sender != local;
            }
            if (toLocal && InRoom)
            {
                var photonEvent = new EventData { Code = code, CustomData = content, Sender = sender };
                Dispatch<IOnEventCallback>(c => c.OnEvent(photonEvent));
            }
        }

        // Stand-in (host/tests): creates the local room with the local player as actor 1 and master client.
        public static Room CreateLocalRoom(string name, int maxPlayers, bool isVisible, string localNickName)
        {
            if (InRoom)
            {
                LeaveRoom();
            }
            var room = new Room(name, null, maxPlayers) { IsVisible = isVisible };
            lastActorNumber = 1;
            LocalPlayer.ActorNumber = 1;
            if (localNickName != null)
            {
                LocalPlayer.NickName = localNickName;
            }
            room.Players[1] = LocalPlayer;
            room.MasterClientId = 1;
            CurrentRoom = room;
            Dispatch<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
            return room;
        }

        // Stand-in (host/tests): another player joins the local room.
        public static Player AddRemotePlayer(string nickName)
        {
            int actor = ++lastActorNumber;
            var player = new Player(actor, nickName, "user" + actor);
            CurrentRoom.Players[actor] = player;
            Dispatch<IInRoomCallbacks>(c => c.OnPlayerEnteredRoom(player));
            return player;
        }

        // Stand-in (host/tests): another player leaves; its networked objects go with it.
        public static void RemoveRemotePlayer(Player player)
        {
            if (InRoom && CurrentRoom.Players.Remove(player.ActorNumber))
            {
                DestroyViews(v => v.OwnerActorNr == player.ActorNumber);
                Dispatch<IInRoomCallbacks>(c => c.OnPlayerLeftRoom(player));
            }
        }

        public static bool LeaveRoom()
        {
            if (!InRoom)
            {
                return false;
            }
            DestroyViews(v => v.InstantiationId != 0);
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            // OnLeftRoom runs inside this call; PUN calls it later, once the leave has completed.
            Dispatch<IMatchmakingCallbacks>(c => c.OnLeftRoom());
            return true;
        }

        public static Task<GameObject> Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!InRoom)
            {
                Debug.LogError($"PhotonNetwork.Instantiate of '{prefabName}' failed: not in a room");
                return Task.FromResult<GameObject>(null);
            }
            // Wrapped in a completed Task; PUN's Instantiate returns the GameObject itself.
            return Task.FromResult(InstantiateAs(LocalPlayer, prefabName, position, rotation));
        }

        // Stand-in (host/tests): a networked object owned by the given player (e.g. a remote player's avatar).
        // The prefab comes from Resources; its PhotonViews get ids and owner before Awake/OnEnable run.
        public static GameObject InstantiateAs(Player owner, string prefabName, Vector3 position, Quaternion rotation)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError($"PhotonNetwork.Instantiate: no prefab at Resources path '{prefabName}'");
                return null;
            }
            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            prefab.SetActive(wasActive);
            PhotonView[] views = instance.GetComponentsInChildren<PhotonView>(true);
            if (views.Length == 0)
            {
                views = new[] { instance.AddComponent<PhotonView>() };
            }
            foreach (PhotonView view in views)
            {
                view.InstantiationId = owner.ActorNumber * 1000 + ++lastViewId;
                view.OwnerActorNr = owner.ActorNumber;
            }
            instance.SetActive(wasActive);
            return instance;
        }

        public static void Destroy(GameObject targetGo)
        {
            // Only the local object is removed; PUN also removes it for the other players and
            // refuses views this client may not destroy.
            UnityEngine.Object.Destroy(targetGo);
        }

        private static void DestroyViews(Func<PhotonView, bool> match)
        {
            foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
            {
                if (match(view))
                {
                    UnityEngine.Object.Destroy(view.gameObject);
                }
            }
        }

        public static void ResetStandIn()
        {
            localPlayer = null;
            CurrentRoom = null;
            callbackTargets.Clear();
            OthersReceived = null;
            lastActorNumber = 0;
            lastViewId = 0;
        }
    }
}
