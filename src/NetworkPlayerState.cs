/*
 * Base for a player's network states. The active state's Update sends frames on the owner's side
 * and plays buffered frames on remote copies. OnEnter and OnExit set skater and pin visibility
 * from ShowsPlayer and ShowsPin. Send throttles to sendRate frames per second unless an update is
 * forced, awaits the transform state and raises a frame event to other clients. Play applies the
 * interpolated frame and refreshes the network stats every statsInterval seconds.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using SkaterXL.Data;
using UnityEngine;

public abstract class NetworkPlayerState : MonoBehaviour
{
	/// <summary>
	/// The event code that marks a frame event.
	/// </summary>
	public static byte FrameEventCode = 2;

	public PlayerFrameInterpolator frameInterpolator = new PlayerFrameInterpolator();
	public float sendRate = 10f;
	public float statsInterval = 1f;
	float nextSendTime;
	float nextStatsTime;

	public abstract NetworkPlayerStateEnum stateEnum { get; }

	public float newestFrameTime => frameInterpolator.NewestTime;

	protected virtual bool ShowsPlayer => false;
	protected virtual bool ShowsPin => false;

	protected NetworkPlayerSyncer syncer => GetComponentInParent<NetworkPlayerSyncer>(true);

	public virtual void OnEnter()
	{
		// Makes the first send due on the next Update after entering.
		nextSendTime = Time.unscaledTime;
		syncer.SetPlayerVisibility(ShowsPlayer);
		syncer.SetPinVisibility(ShowsPin);
	}

	public virtual void OnExit()
	{
		// A syncer being disabled or destroyed has already hidden both.
		if (syncer.isActiveAndEnabled)
		{
			syncer.SetPlayerVisibility(false);
			syncer.SetPinVisibility(false);
		}
	}

	// The owner's current state sends its frames; a remote copy's current state plays them.
	void Update()
	{
		if (syncer.photonView.AmOwner)
		{
			Send();
		}
		else if (frameInterpolator.Count > 0)
		{
			// Only runs once frames are buffered, since there is nothing to interpolate before
			// that.
			Play();
		}
	}

	public async void Send()
	{
		NetworkPlayerController player = syncer.player;
		if (!PhotonNetwork.InRoom || (Time.unscaledTime < nextSendTime && !player.forceTransformUpdate))
		{
			return;
		}
		// At sendRate 10 the next send is 0.1 s after the last one. After a stall the time jumps
		// to now instead of sending on every frame to catch up.
		nextSendTime = Mathf.Max(nextSendTime + 1f / sendRate, Time.unscaledTime);
		// Cleared before the await, so this send uses up the forced update.
		player.forceTransformUpdate = false;
		PlayerTransformStateHalf state = await syncer.getTransformState();
		// The pin position is filled in only for states that show the pin, and is zero otherwise.
		ReplayPlayerFrameHalf frame = new ReplayPlayerFrameHalf
		{
			time = PlayTime.time,
			serverTime = PhotonNetwork.Time,
			groundPosition = state.groundPosition,
			groundRotation = state.groundRotation,
			positions = state.positions,
			rotations = state.rotations,
			camera = state.camera,
			pinPosition = ShowsPin ? PlayerController.Instance.pinMover.transform.position : Vector3.zero
		};
		// The payload is, in order: view id, state as a byte, send rate and the serialised frame.
		object[] content = { syncer.photonView.ViewID, (byte)stateEnum, sendRate, new ReplayPlayerFrameHalfJobified(frame).CompleteSerializeJob() };
		// Sent reliably and only to the other clients.
		PhotonNetwork.RaiseEvent(FrameEventCode, content, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
	}

	void Play()
	{
		// The frame interpolated at the current play time.
		ReplayPlayerFrameHalf frame = frameInterpolator.Evaluate(PlayTime.time);
		syncer.ApplyTransformState(new PlayerTransformStateHalf { groundPosition = frame.groundPosition, groundRotation = frame.groundRotation, positions = frame.positions, rotations = frame.rotations, camera = frame.camera });
		syncer.ApplyCameraState(frame.camera);
		if (ShowsPin)
		{
			syncer.ApplyPinPosition(frame.pinPosition);
		}
		if (Time.unscaledTime >= nextStatsTime)
		{
			nextStatsTime = Time.unscaledTime + statsInterval;
			// Stats are rebuilt at most once per statsInterval.
			syncer.networkStats = new NetworkStats(syncer.GetAverageLatency(), syncer.GetJitter(), syncer.GetBytesDownloaded());
		}
	}
}
