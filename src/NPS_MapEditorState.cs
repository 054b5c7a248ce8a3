// A player editing the map is shown by neither skater nor pin.
public class NPS_MapEditorState : NetworkPlayerState
{
	public override NetworkPlayerStateEnum stateEnum => NetworkPlayerStateEnum.MapEditor;
}
