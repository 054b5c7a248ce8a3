// A spectating player is shown by neither skater nor pin.
public class NPS_SpectateState : NetworkPlayerState
{
	public override NetworkPlayerStateEnum stateEnum => NetworkPlayerStateEnum.Spectate;
}
