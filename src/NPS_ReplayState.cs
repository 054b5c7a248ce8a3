/// <summary>
/// The replay network state, which shows the skater but no pin.
/// </summary>
public class NPS_ReplayState : NetworkPlayerState
{
	public override NetworkPlayerStateEnum stateEnum => NetworkPlayerStateEnum.Replay;

	protected override bool ShowsPlayer => true;
}
