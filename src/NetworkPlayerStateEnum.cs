/// <summary>
/// The state a network player is in, sent as a byte in each frame event.
/// </summary>
public enum NetworkPlayerStateEnum
{
	None,
	GamePlay,
	MapEditor,
	PinMover,
	Replay,
	Spectate
}
