/*
 * A state in the player state machine that does nothing on enter, exit or update and keeps the
 * camera on the player each physics step. On respawn or tutorial entry it resets animations,
 * clears the grind, ollie and setup transitions, then moves to the riding or tutorial state.
 */
using System;
using System.Collections.Generic;

public class PlayerState_OffBoard : FSMHelper.BaseFSMState
{
	public override void SetupDefinition(ref FSMHelper.FSMStateType stateType, ref List<Type> children)
	{
		// The state is typed Type_OR and the children list is left untouched.
		stateType = FSMHelper.FSMStateType.Type_OR;
	}

	public override void Enter()
	{
	}

    public override void Exit()
    { }

    public override void Update()
    { }

    public override void FixedUpdate()
    {
        MonoBehaviourSingleton<PlayerController>.Instance.CameraLookAtPlayer();
    }

    public override void OnRespawn()
    {
        // Animation flags are cleared before DoTransition, so the next state does not start with
        // them set.
        MonoBehaviourSingleton<PlayerController>.Instance.ResetAllAnimations();
        MonoBehaviourSingleton<PlayerController>.Instance.AnimGrindTransition(false);
        MonoBehaviourSingleton<PlayerController>.Instance.AnimOllieTransition(false);
        MonoBehaviourSingleton<PlayerController>.Instance.AnimSetupTransition(false);
        DoTransition(typeof(PlayerState_Riding));
    }

    public override void OnTutorialEnter()
    {
        MonoBehaviourSingleton<PlayerController>.Instance.ResetAllAnimations();
        MonoBehaviourSingleton<PlayerController>.Instance.AnimGrindTransition(false);
        MonoBehaviourSingleton<PlayerController>.Instance.AnimOllieTransition(false);
        MonoBehaviourSingleton<PlayerController>.Instance.AnimSetupTransition(false);
        DoTransition(typeof(PlayerState_Tutorial));
    }

}
