/*
 * Switches between states of one machine and forwards engine callbacks (update, fixed update,
 * respawn, tutorial entry) to whichever state is current; with no state yet, the callbacks do
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace FSMHelper
{
	// Runs one state at a time; each transition builds a fresh instance of the target state.
	public class FSMStateMachine
	{
		public BaseFSMState CurrentState { get; private set; }

		public void DoTransition(Type stateType)
		{
			CurrentState?.Exit();
			// stateType needs a parameterless constructor and must derive from BaseFSMState, or
			// this throws after the old state has already exited.
			BaseFSMState state = (BaseFSMState)Activator.CreateInstance(stateType);
			state.StateMachine = this;
			FSMStateType type = FSMStateType.Type_OR;
			List<Type> children = new List<Type>();
			state.SetupDefinition(ref type, ref children);
			// Set before Enter, so a transition started inside Enter exits this new state.
			CurrentState = state;
			state.Enter();
		}

		public void UpdateSM()
		{
			CurrentState?.Update();
		}

		public void FixedUpdateSM()
		{
			CurrentState?.FixedUpdate();
		}

		public void OnRespawnSM()
		{
			CurrentState?.OnRespawn();
		}

		public void OnTutorialEnterSM()
		{
			CurrentState?.OnTutorialEnter();
		}
	}
}
