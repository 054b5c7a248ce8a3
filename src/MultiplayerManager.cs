/*
 * Gives access to the multiplayer players: the NetworkPlayerController objects in the scene whose
 * photon view has an owner. The local player, lookups by actor number and the first spectatable
 * player are all queries over that set. It also checks blocked users and queues info and error
 * messages.
 */
using System.Collections.Generic;
using System.Linq;
using BFS.ConsoleManagers.User;
using ModIO.UI;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class MultiplayerManager : MonoBehaviourPunCallbacksSingleton<MultiplayerManager>
{
	/// <summary>
	/// Keys for the map name and map id properties.
	/// </summary>
	public const string MAPNAME_PROP_KEY = "mapName";
	public const string MAPID_PROP_KEY = "mapId";

	public MultiplayerMenuController menuController;
	public MultiplayerChatManager chatManager;
	public PlayerTransformReference playerGameplayReference;
	public PlayerTransformReference playerReplayReference;

	public bool InRoom => PhotonNetwork.InRoom;

	public NetworkPlayerController localPlayer => Players.FirstOrDefault(p => p.IsLocal);

	/// <summary>
	/// Searches the whole scene on every access, and each query below runs it again; controllers
	/// whose view has no owner are skipped.
	/// </summary>
	public IEnumerable<NetworkPlayerController> Players => FindObjectsOfType<NetworkPlayerController>().Where(p => p.photonView.Owner != null);

	public bool IsBlocked(string userId)
	{
		return ConsoleUserManager.Instance.BlockedUserIds.Contains(userId);
	}

	public NetworkPlayerController GetPlayerController(int actorNumber)
	{
		return Players.FirstOrDefault(p => p.ActorNumber == actorNumber);
	}

	public NetworkPlayerController GetPlayerController(Player player)
	{
		return GetPlayerController(player.ActorNumber);
	}

	public NetworkPlayerController GetFirstSpectatablePlayer()
	{
		// The remote spectatable player with the lowest actor number, or null if there is none.
		return Players.Where(p => !p.IsLocal && p.CanBeSpectated()).OrderBy(p => p.ActorNumber).FirstOrDefault();
	}

	public void ShowInviteUI()
	{
		// Shows this message on every call; no invite flow exists here.
		MessageSystem.QueueMessage(MessageDisplayData.Type.Info, "Invites are not available on this platform", 2f);
	}

	public static void NotConnectedError()
	{
		MessageSystem.QueueMessage(MessageDisplayData.Type.Error, "Not connected to the multiplayer server");
	}
}
