/*
 * Keeps one networked player's skater, pin and camera in step with the network. On the owning
 * client it follows game-state changes and activates the matching child state. On remote copies it
 * takes frame events for this view, shifts each frame's play time by an adaptive buffer offset,
 * and queues the frame into the interpolator of the state that sent it. It then switches to
 * whichever state holds the newest frame once play time passes the current state's data. Received
 * frames also feed the lag, jitter and byte counters behind the statistics getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dreamteck.Splines;
using GameManagement;
using Photon.Pun;
using Photon.Realtime;
using PlayerServices;
using ReplayEditor;
using SkaterXL.Data;
using SkaterXL.Multiplayer;
using Unity.Jobs;
using UnityEngine;

/// <summary>
/// At most one state object is active at a time, and only TransitionTo activates or deactivates it.
/// </summary>
public class NetworkPlayerSyncer : MonoBehaviourPunCallbacks, IPunRPCReceiver
{
    public NetworkPlayerController m_player;

    //Network stats
    public NetworkStats networkStats;

    //State stuff
    public NetworkPlayerState currentState;
    /// <summary>
    /// Every NetworkPlayerState child, inactive ones included, gathered in Awake; Update scans this
    /// array to pick the next state on remote copies.
    /// </summary>
    public NetworkPlayerState[] states;

    public RespawnInfo spawnPoint;

    //Individual States
    public NPS_GamePlayState gameplayState;
    public NPS_MapEditorState mapEditorState;
    public NPS_PinMoverState pinState;
    public NPS_ReplayState replayState;
    public NPS_SpectateState spectateState;

    public LivePlaybackController livePlayback;

    //Components
    public GameObject SkaterObject;
    public GameObject PinObject;
    public GameObject CameraObject;

    /// <summary>
    /// Looks up the parent controller on first use and caches it; if that object is destroyed,
    /// Unity's null check fails and the lookup runs again.
    /// </summary>
    public NetworkPlayerController player => m_player == null ? m_player = GetComponentInParent<NetworkPlayerController>() : m_player;
    public PlayerTransformReference transformReference => livePlayback.transformReference;
    public ReplayPlaybackController playbackController => livePlayback.playbackController;

    //Synced Data
    public NetworkPlayerStateEnum currentStateEnum => currentState ? currentState.stateEnum : default(NetworkPlayerStateEnum);
    public PlayerTransformStateHalf currentTransformState => livePlayback.currentTransformState;
    public CameraState currentCameraState => livePlayback.currentCameraState;
    public ControllerStateHalf currentControllerState => livePlayback.currentControllerState;

    /// <summary>
    /// Seconds from the sender stamping a frame to play time reaching its adjusted time: transit
    /// time plus how far ahead of PlayTime.time the shifted frame lands.
    /// </summary>
    public double delay;
    public int pufferFramesCount;
    /// <summary>
    /// Extra seconds of buffer added on top of maxTimeOffset whenever timeOffset is recomputed.
    /// </summary>
    public float targetBufferPuffer = 0.2f;
    public bool adjustBufferTimeToLatency = true;
    float lastTimeOffset = float.MinValue;
    /// <summary>
    /// Minimum unscaled seconds between offset reductions, unless the frame arrives at a good
    /// change moment.
    /// </summary>
    public float bufferTimeChangeInterval = 10f;
    /// <summary>
    /// Largest recent gap between play time and frame time; starts at float.MinValue until the
    /// first frame sets it.
    /// </summary>
    public float maxTimeOffset = float.MinValue;
    float lastBufferTimeChangeUpdate = float.MinValue;
    bool didInitTimeOffset = false;
    /// <summary>
    /// Seconds added to every received frame's time before it is queued.
    /// </summary>
    public float timeOffset;
    /// <summary>
    /// While true, AdjustTimeOffset never changes timeOffset; ResetTimeOffset clears it.
    /// </summary>
    public bool timeOffsetOverriden = false;


    bool visibleLastFrame;
    bool destroyed;
    public bool posing = false;
    public bool hidden = false;

    bool showPlayer;
    bool showPin;

    private void Awake()
    {
        // Both parts start hidden, and every state is deactivated, so nothing shows or runs until
        // a transition picks a state.
        SetPlayerVisibility(false);
        SetPinVisibility(false);
        states = GetComponentsInChildren<NetworkPlayerState>(true);

        foreach (NetworkPlayerState state in states)
        {
            state.gameObject.SetActive(false);
        }

        // If the map has a spawn pose, live playback is seeded with it so a transform and camera
        // exist before the first frame arrives.
        var mapPose = PlayerPoseUtility.GetMapSpawnPose();

        if (mapPose.HasValue)
        {
            livePlayback.currentTransformState = mapPose.Value;
            livePlayback.currentCameraState = mapPose.Value.camera;
        }

        networkStats = new NetworkStats(0,0,0);

        // Starts the interval clock here, so the first offset reduction waits a full
        // bufferTimeChangeInterval unless a good change moment comes first.
        lastBufferTimeChangeUpdate = Time.unscaledTime;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Only the owner follows local game state; remote copies choose states in Update from
        // received frames. Calling the handler at once aligns the state with the current game
        // state without waiting for a change.
        if (photonView.AmOwner)
        {
            GameStateMachine.Instance.OnGameStateChangedRefs+=OnGameStateChanged;
            OnGameStateChanged(null, GameStateMachine.Instance.CurrentState);

            livePlayback.visible = false;
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Removing a handler that was never added does nothing, so non-owners can run this line
        // too.
        GameStateMachine.Instance.OnGameStateChangedRefs-=OnGameStateChanged;

        // Once OnDestroy has set the flag, the skater and pin objects are left alone.
        if (!destroyed)
        {
            SetPlayerVisibility(false);
            SetPinVisibility(false);
        }
    }

    private void OnDestroy()
    {
        // Set before TransitionTo so the teardown transition skips the renderer update and the
        // log.
        destroyed = true;
        TransitionTo(null);
    }

    void Update()
    {
        // The owner consumes no received frames; it only sends.
        if (photonView.AmOwner)
        {
            // A forced push with no current state goes out once as the gameplay state.
            if (currentState == null && player.forceTransformUpdate)
            {
                gameplayState.Send();
            }
            return;
        }

        // On remote copies, once play time passes the active state's newest frame (MinValue when
        // none is active), the state with the latest newer frame wins. Example: gameplay's newest
        // frame is 10.0, PlayTime is 10.2 and replay's newest is 10.5, so replay becomes active.
        // States reporting negative infinity are skipped.
        float currentNewestFrameTime = currentState != null ? currentState.newestFrameTime : float.MinValue;
        if (currentNewestFrameTime < PlayTime.time)
        {
            var nextState = states
                .Where(s =>
                {
                    float value = s.newestFrameTime;
                    if (float.IsNegativeInfinity(value))
                    {
                        return false;
                    }

                    return value > currentNewestFrameTime;
                })
                .OrderByDescending(s => s.newestFrameTime)
                .FirstOrDefault();

            if (nextState != null)
            {
                TransitionTo(nextState);
            }
        }
    }

    /// <summary>
    /// The specific game-state types are tested first. Any other state that records replay maps to
    /// gameplay, and the rest leave no active state.
    /// </summary>
    void OnGameStateChanged(GameState prevState, GameState newState)
    {
        if (!photonView.AmOwner)
        {
            return;
        }

        if (newState is PinMovementState)
        {
            TransitionTo(pinState);
        }
        else if (newState is MapEditorGameState)
        {
            TransitionTo(mapEditorState);
        }
        else if (newState is ReplayState)
        {
            TransitionTo(replayState);
        }
        else if (newState is SpectateState)
        {
            TransitionTo(spectateState);
        }
        else if (newState.ShouldRecordReplay())
        {
            TransitionTo(gameplayState);
        }
        else
        {
            TransitionTo(null);
        }
    }

    /// <summary>
    /// The owner counts the recorder's local frames; a remote copy adds up only its gameplay and
    /// replay buffers.
    /// </summary>
    public int GetFramesCount()
    {
        if (photonView.AmOwner)
        {
            return ReplayEditor.ReplayRecorder.Instance.LocalPlayerFrames.Count;
        }
        else
        {
            return gameplayState.frameInterpolator.Count + replayState.frameInterpolator.Count;
        }
    }

    /// <summary>
    /// Both bounds are exclusive. On a remote copy the two buffers are merged with Union, which
    /// drops equal frames, then sorted by local time rather than server time.
    /// </summary>
    public List<ReplayPlayerFrameHalf> GetFrames(double minServerTime = double.MinValue, double maxServerTime = double.MaxValue)
    {
        if (photonView.AmOwner)
        {
            return ReplayEditor.ReplayRecorder.Instance.LocalPlayerFrames.Where(f => f.serverTime > minServerTime && f.serverTime < maxServerTime).ToList();
        }
        else
        {
            return gameplayState.frameInterpolator.frames.Where(f => f.serverTime > minServerTime && f.serverTime < maxServerTime).Union(replayState.frameInterpolator.frames.Where(f => f.serverTime > minServerTime && f.serverTime < maxServerTime)).OrderBy(f => f.time).ToList();
        }
    }

    /// <summary>
    /// Pins the offset; later frames still update maxTimeOffset but no longer move timeOffset.
    /// </summary>
    public void OverrideTimeOffset(float timeOffset)
    {
        Debug.Log($"Overriding offset by delta: {timeOffset - this.timeOffset} -> {timeOffset}");
        this.timeOffset = timeOffset;
        timeOffsetOverriden = true;
    }

    /// <summary>
    /// Clears the pin and at once recomputes the offset from the current maxTimeOffset plus the
    /// buffer.
    /// </summary>
    public void ResetTimeOffset()
    {
        timeOffsetOverriden = false;
        SetTimeOffset();
    }

    /// <summary>
    /// Assigning the state that is already active, null included, does nothing. The old state exits
    /// and is deactivated before the new one is stored, entered and activated. The state-changed
    /// callback fires even during teardown.
    /// </summary>
    public void TransitionTo(NetworkPlayerState state)
    {
        var lastState = default(NetworkPlayerStateEnum);
        var newState = default(NetworkPlayerStateEnum);

        if (currentState == state)
        {
            return;
        }

        if (currentState != null)
        {
            lastState = currentState.stateEnum;
            currentState.OnExit();
            currentState.gameObject.SetActive(false);
        }

        currentState = state;

        if (currentState != null)
        {
            newState = currentState.stateEnum;
            currentState.OnEnter();
            currentState.gameObject.SetActive(true);
        }

        if (!destroyed)
        {
            livePlayback.UpdateRendererVisibility();
            Debug.Log($"Player {player.NickName} changed state to {(currentState != null ? currentState.name : "null")}");
        }

        player.InvokeOnStateChanged(lastState, newState);
    }

    /// <summary>
    /// Maps an enum value to its serialized state field; any other value logs an error and returns
    /// null.
    /// </summary>
    public NetworkPlayerState GetState(NetworkPlayerStateEnum state)
    {
        switch (state)
        {
            case NetworkPlayerStateEnum.GamePlay:
                return gameplayState;

            case NetworkPlayerStateEnum.MapEditor:
                return mapEditorState;

            case NetworkPlayerStateEnum.PinMover:
                return pinState;

            case NetworkPlayerStateEnum.Replay:
                return replayState;

            case NetworkPlayerStateEnum.Spectate:
                return spectateState;

            default:
                Debug.LogError("No State with enum value : " + state + " found!");
                return null;
        }
    }

    /// <summary>
    /// When someone joins while the game state records no replay and this syncer is not in Replay,
    /// the owner forces a transform update for the newcomer.
    /// </summary>
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        if (!photonView.AmOwner)
        {
            return;
        }

        if(!GameStateMachine.Instance.CurrentState.ShouldRecordReplay() && currentStateEnum != NetworkPlayerStateEnum.Replay)
        {
            player.ForceUpdateTransforms();
        }
    }

    /// <summary>
    /// If no pose has that name, nothing is applied and posing stays unchanged.
    /// </summary>
    public void PoseAtSpawnPoint(RespawnInfo spawnPoint, string poseName = "Idle")
    {
        var pose = PlayerPoseUtility.GetPose(poseName, spawnPoint.position, spawnPoint.rotation);

        if (!pose.HasValue)
        {
            return;
        }

        Pose(pose.Value);
    }

    public void PoseAtSpawnPoint(RespawnInfo spawnPoint, PlayerTransformStateHalf pose)
    {
        Pose(pose.WithGroundPoint(spawnPoint.position, spawnPoint.rotation));
    }

    /// <summary>
    /// The pose is applied at once and also stored as the current state, so readers of the live
    /// state see it. The posing flag then makes ApplyTransformState and ApplyCameraState ignore
    /// incoming data and keeps the skater shown even when hidden.
    /// </summary>
    public void Pose(PlayerTransformStateHalf pose)
    {
        livePlayback.ApplyTransformState(pose, 0);
        livePlayback.currentTransformState = pose;
        livePlayback.currentCameraState = pose.camera;

        posing = true;

        livePlayback.visible = true;
        livePlayback.UpdateRendererVisibility();
        UpdateVisibility();
    }

    /// <summary>
    /// After this, incoming states apply again and skater visibility falls back to the show and
    /// hidden flags.
    /// </summary>
    public void StopPosing()
    {
        posing = false;
        UpdateVisibility();
    }

    /// <summary>
    /// In Replay a fresh state is recorded from the replay reference. Otherwise the gameplay
    /// reference's last stored state is used, and a new one is recorded only when none exists.
    /// </summary>
    public async Task<PlayerTransformStateHalf> getTransformState()
    {
        switch (currentStateEnum)
        {
            case NetworkPlayerStateEnum.Replay:
                return await MultiplayerManager.Instance.playerReplayReference.RecordStateWithCamera();
            default:
                var forceState = MultiplayerManager.Instance.playerGameplayReference.lastState;
                return forceState != null ? forceState.Value : await MultiplayerManager.Instance.playerGameplayReference.RecordStateWithCamera();
        }
    }

    /// <summary>
    /// Content layout: [0] view ID, [1] state enum as a byte, [2] the sender's send rate, [3] the
    /// serialized frame. Events with another code or for another view are ignored.
    /// </summary>
    public void OnEvent(ExitGames.Client.Photon.EventData photonEvent)
    {
        object[] content = photonEvent.CustomData as object[];
        if (photonEvent.Code != NetworkPlayerState.FrameEventCode || (int)content[0] != photonView.ViewID)
        {
            return;
        }

        // A frame of this view's owner: its send time gives the lag, its play time moves by the offset.
        byte[] data = (byte[])content[3];
        ReplayPlayerFrameHalf frame = ReplayPlayerFrameHalfJobified.DeserializeJobified(data, 0).frame;
        // The frame's serverTime in seconds becomes a millisecond timestamp, so
        // info.SentServerTime reflects when the frame was stamped.
        PhotonMessageInfo info = new PhotonMessageInfo(photonView.Owner, (int)Math.Round(frame.serverTime * 1000), photonView);
        NetworkPlayerState state = GetState((NetworkPlayerStateEnum)(byte)content[1]);
        // A frame for a state other than the active one counts as a good moment. That lets an
        // offset reduction skip the interval wait and widens the growth tolerance to the full
        // buffer.
        frame.time = AdjustTimeOffset(frame.time, state != currentState, (float)content[2], info);
        state.frameInterpolator.Add(frame);
        updateNetStats(info, data.Length);
    }

    /// <summary>
    /// currentTimeError is how far play time plus one send interval is ahead of the frame. Example:
    /// PlayTime 100 and sendRate 20 give 100.05; a frame at 99.7 gives 0.35 s.
    /// </summary>
    public float AdjustTimeOffset(float time, bool goodChangeMoment, float sendRate, PhotonMessageInfo info)
    {
        float currentTimeError = PlayTime.time + (1f / sendRate) - time;

        // A tracked maximum more than 15 s above the current error counts as stale and restarts
        // from the error plus the buffer. For frames sent over 1 s ago the maximum moves only
        // halfway toward the error and never down. Otherwise it keeps the larger of the two.
        if(maxTimeOffset > currentTimeError + 15f)
        {
            maxTimeOffset =  currentTimeError + targetBufferPuffer;
        }
        else if(PhotonNetwork.Time - info.SentServerTime > 1)
        {
            maxTimeOffset = Mathf.Max(maxTimeOffset, Mathf.Lerp(maxTimeOffset,currentTimeError,0.5f));
        }
        else
        {
            maxTimeOffset = Mathf.Max(maxTimeOffset, currentTimeError);
        }

        bool changeTimeOffset = false;
        // The first frame always sets the offset. After that the offset shrinks when maxTimeOffset
        // plus the buffer sits over 0.05 s below it and the interval has passed or the moment is
        // good. It grows when maxTimeOffset plus the tolerance exceeds it. Example: offset 0.5,
        // max 0.2, buffer 0.2 gives 0.4 < 0.45, so it shrinks.
        if (timeOffsetOverriden)
        {
            changeTimeOffset = false;
        }
        else if (!didInitTimeOffset)
        {
            maxTimeOffset = currentTimeError;
            changeTimeOffset = true;
            didInitTimeOffset = true;
        }
        else if (maxTimeOffset + targetBufferPuffer < timeOffset - 0.05f && (Time.unscaledTime - lastBufferTimeChangeUpdate > bufferTimeChangeInterval || goodChangeMoment))
        {
            changeTimeOffset = true;
        }
        else if (maxTimeOffset + (goodChangeMoment ? targetBufferPuffer : 0.05f) > timeOffset)
        {
            changeTimeOffset = true;
        }

        // Changes under 0.01 s are dropped.
        if (changeTimeOffset && (Mathf.Abs(timeOffset - (maxTimeOffset + targetBufferPuffer))) < 0.01f)
        {
            changeTimeOffset = false;
        }

        // After a change the maximum restarts from the current error, so it rebuilds from fresh
        // frames.
        if (changeTimeOffset)
        {
            SetTimeOffset();
            lastBufferTimeChangeUpdate = Time.unscaledTime;
            maxTimeOffset = currentTimeError;
        }

        lastTimeOffset = currentTimeError;

        // Example: first frame with error 0.35 and buffer 0.2 gives an offset of 0.55, so a frame
        // stamped 99.7 plays at 100.25, 0.25 s after the current play time of 100.
        time = time + (timeOffset);

        delay = PhotonNetwork.Time - info.SentServerTime + (time - PlayTime.time);
        return time;
    }

    /// <summary>
    /// The offset is always maxTimeOffset plus targetBufferPuffer.
    /// </summary>
    void SetTimeOffset()
    {
        float newTimeOffset = maxTimeOffset + targetBufferPuffer;
        Debug.Log($"[{photonView.Owner.NickName}] Changing buffer offset by {newTimeOffset - this.timeOffset} -> {newTimeOffset}");
        timeOffset = newTimeOffset;
    }

    public void SetHidden(bool hidden)
    {
        this.hidden = hidden;
        UpdateVisibility();
    }

    /// <summary>
    /// While posing the skater shows even when hidden; the pin needs showPin and not hidden.
    /// </summary>
    void UpdateVisibility()
    {
        SkaterObject.SetActive(posing || (showPlayer && !hidden));
        PinObject.SetActive(showPin && !hidden);
    }
    
    public void SetPlayerVisibility(bool visible)
    {
        showPlayer = visible;
        UpdateVisibility();
    }

    public void SetPinVisibility(bool visible)
    {
        showPin = visible;
        UpdateVisibility();
    }

    /// <summary>
    /// While posing, incoming states are ignored so the pose stays on screen.
    /// </summary>
    public void ApplyTransformState(PlayerTransformStateHalf state, int LOD = 0)
    {
        if (posing)
        {
            return;
        }

        livePlayback.ApplyTransformState(state, LOD);
    }

    public void ApplyCameraState(CameraState state)
    {
        if (posing)
        {
            return;
        }

        livePlayback.ApplyCameraState(state);
    }

    /// <summary>
    /// Ignored after destruction, like the pin setters below.
    /// </summary>
    public void ApplyControllerState(ControllerStateHalf state)
    {
        if (destroyed)
        {
            return;
        }

        livePlayback.currentControllerState = state;
    }

    public void ApplyPinPosition(Vector3 position)
    {
        if (destroyed)
        {
            return;
        }

        PinObject.transform.position = position;
    }

    public void MovePinTowards(Vector3 position, float maxDelta)
    {
        if (destroyed)
        {
            return;
        }

        PinObject.transform.position = Vector3.MoveTowards(PinObject.transform.position, position, maxDelta);
    }

    //Network Stats

    void updateNetStats(PhotonMessageInfo info, int bytesUsed)
    {
        // Lag is in seconds, measured from the frame's stamped server time. Jitter is the absolute
        // change from the previous lag, and for the first frame it is compared against 0.
        double lag = PhotonNetwork.Time - info.SentServerTime;
        lagSum = lagSum + lag;
        recentLagSum = recentLagSum + lag;
        recordCount++;
        recentRecordCount++;

        double jitter = Math.Abs(lag - lastLag);
        jitterSum = jitterSum + jitter;
        recentJitterSum = recentJitterSum + jitter;
        lastLag = lag;

        bytesDownloaded = bytesDownloaded + bytesUsed;
    }

    /// <summary>
    /// Only the byte counter is reset; the latency sums are left as they are.
    /// </summary>
    public void resetBytes()
    {
        bytesDownloaded = 0;
    }

    /// <summary>
    /// Resets only the recent window; the all-time sums and counts keep growing.
    /// </summary>
    public void clearLatencyList()
    {
        recentLagSum = 0;
        recentRecordCount = 0;
        recentJitterSum = 0;
    }

    public int GetBytesDownloaded()
    {
        return bytesDownloaded;
    }

    /// <summary>
    /// Converts the average to milliseconds and rounds it, returning 0 with no records. Example: a
    /// recentLagSum of 0.9 over 6 frames gives 150.
    /// </summary>
    public int GetRecentAverageLatency()
    {
        if (recentRecordCount == 0)
            return 0;

        return Mathf.RoundToInt((float) (recentLagSum * 1000 / recentRecordCount));
    }

    public int GetAverageLatency()
    {
        if (recordCount == 0)
            return 0;

        return Mathf.RoundToInt((float) (lagSum * 1000 / recordCount));
    }

    public int GetRecentJitter()
    {
        if (recentRecordCount == 0)
            return 0;

        return Mathf.RoundToInt((float) (recentJitterSum * 1000 / recentRecordCount));
    }

    public int GetJitter()
    {
        if (recordCount == 0)
            return 0;

        return Mathf.RoundToInt((float) (jitterSum * 1000 / recordCount));
    }

     /// <summary>
     /// These all-time sums cover every frame since creation; the recent* fields cover the window
     /// since the last clearLatencyList.
     /// </summary>
     double lagSum;
     int recordCount;

     double recentLagSum;
     int recentRecordCount;

    double lastLag;
     double jitterSum;
     int jitterRecordCount;

     double recentJitterSum;
     int recentJitterRecordCount;

     int bytesDownloaded;
}
