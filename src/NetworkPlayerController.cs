/*
 * Exposes a networked player's identity from its photon view's owner: actor number, name, user id,
 * ownership and master status. It also reports whether that user is blocked. OnStateChanged is
 * raised through InvokeOnStateChanged. Only a player in GamePlay can be spectated.
 * ForceUpdateTransforms sets the flag that NetworkPlayerState.Send acts on at its next call.
 */
using System;
using BFS.ConsoleManagers.User;
using Photon.Pun;
using SkaterXL.Multiplayer;

public class NetworkPlayerController : MonoBehaviourPun, IPlayer
{
	public NetworkPlayerController SpectatedPlayer;
	// Set when newcomers need the current transforms once; the sender clears it after sending.
	public bool forceTransformUpdate;

	public event Action<NetworkPlayerStateEnum, NetworkPlayerStateEnum> OnStateChanged;

	/// <summary>
	/// Searched on every access, inactive children included.
	/// </summary>
	public NetworkPlayerSyncer syncer => GetComponentInChildren<NetworkPlayerSyncer>(true);
	public int ActorNumber => photonView.Owner.ActorNumber;
	public string NickName => photonView.Owner.NickName;
	public string UserId => photonView.Owner.UserId;
	public bool IsLocal => photonView.IsMine;
	public bool IsMasterClient => photonView.Owner.IsMasterClient;
	public bool IsBlocked => ConsoleUserManager.Instance.BlockedUserIds.Contains(UserId);

	public string Username => NickName;

	public bool CanBeSpectated()
	{
		// False while no syncer is found.
		return syncer != null && syncer.currentStateEnum == NetworkPlayerStateEnum.GamePlay;
	}

	public void InvokeOnStateChanged(NetworkPlayerStateEnum lastState, NetworkPlayerStateEnum newState)
	{
		OnStateChanged?.Invoke(lastState, newState);
	}

	public void ForceUpdateTransforms()
	{
		forceTransformUpdate = true;
	}
}
