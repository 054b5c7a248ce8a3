/// <summary>
/// The pin mover network state, which shows only the pin.
/// </summary>
public class NPS_PinMoverState : NetworkPlayerState
{
	public override NetworkPlayerStateEnum stateEnum => NetworkPlayerStateEnum.PinMover;

	protected override bool ShowsPin => true;
}
