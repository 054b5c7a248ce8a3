// UI actions share the Rewired action ids of the A and B buttons.
public enum ERMapEditorAction
{
	UI_Submit = RewiredConsts.Action.A,
	UI_Cancel = RewiredConsts.Action.B
}
