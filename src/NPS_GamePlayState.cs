/// <summary>
/// The gameplay network state, which shows the skater.
/// </summary>
public class NPS_GamePlayState : NetworkPlayerState
{
	public override NetworkPlayerStateEnum stateEnum => NetworkPlayerStateEnum.GamePlay;

	protected override bool ShowsPlayer => true;
}
