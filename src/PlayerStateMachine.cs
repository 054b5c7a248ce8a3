/*
 * Adds foot-off queries to the FSM; they return false unless the current state is riding.
 */
using FSMHelper;

public class PlayerStateMachine : FSMStateMachine
{
	public PlayerState_Riding Riding => CurrentState as PlayerState_Riding;

	public bool LeftFootOffSM()
	{
		return Riding != null && Riding.leftFootOff;
	}

	public bool RightFootOffSM()
	{
		return Riding != null && Riding.rightFootOff;
	}
}
