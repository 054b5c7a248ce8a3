using UnityEngine;

public abstract class NetworkPlayerState : MonoBehaviour
{
	public PlayerFrameInterpolator frameInterpolator = new PlayerFrameInterpolator();

	public abstract NetworkPlayerStateEnum stateEnum { get; }

	public float newestFrameTime => frameInterpolator.NewestTime;

	protected virtual bool ShowsPlayer => false;
	protected virtual bool ShowsPin => false;

	protected NetworkPlayerSyncer syncer => GetComponentInParent<NetworkPlayerSyncer>(true);

	public virtual void OnEnter()
	{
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
}
