/*
 * Base for states of an FSMStateMachine. Every hook is empty until overridden, SetupDefinition
 * reports the state type and child types by ref, and DoTransition needs StateMachine to be set.
 */
using System;
using System.Collections.Generic;

namespace FSMHelper
{
	public enum FSMStateType
	{
		Type_OR
	}

	public abstract class BaseFSMState
	{
		public FSMStateMachine StateMachine { get; internal set; }

		public virtual void SetupDefinition(ref FSMStateType stateType, ref List<Type> children)
		{
		}

		public virtual void Enter()
		{
		}

		public virtual void Exit()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void FixedUpdate()
		{
		}

		public virtual void OnRespawn()
		{
		}

		public virtual void OnTutorialEnter()
		{
		}

		protected void DoTransition(Type stateType)
		{
			StateMachine.DoTransition(stateType);
		}
	}
}
