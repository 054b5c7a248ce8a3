/*
 * Base class for game states that a singleton GameStateMachine switches between. Each state lists
 * the states it may move to, gets enter, exit and per-frame hooks from the machine, and passes any
 * transition request back to that machine. Virtual flags give per-state defaults that subclasses
 * override.
 */
using System;
using System.Linq;
using UnityEngine;

namespace GameManagement
{
    public abstract class GameState : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("If empty all transitions are allowed")]
        protected GameState[] availableTransitions;

        public virtual bool CanDoTransitionTo(GameState targetStateType)
        {
            // An unassigned or empty array means no restriction, so any target returns true;
            // otherwise the target must be one of the listed instances.
            if (availableTransitions == null || availableTransitions.Length == 0)
            {
                return true;
            }

            return availableTransitions.Contains(targetStateType);
        }

        public GameStateMachine StateMachine => GameStateMachine.Instance;
        /// <summary>
        /// Compares by reference against the machine's current state.
        /// </summary>
        public bool IsCurrentState => GameStateMachine.Instance.CurrentState == this;
        public virtual bool ClearNavStackOnEnter => false;

        protected void RequestTransitionTo(Type targetState)
        {
            GameStateMachine.Instance.RequestTransitionTo(targetState);
        }

        /// <summary>
        /// The optional action is typed as the target state and is passed on to the machine with
        /// the request.
        /// </summary>
        protected void RequestTransitionTo<T>(Action<T> transitionAction = null) where T : GameState
        {
            GameStateMachine.Instance.RequestTransitionTo<T>(transitionAction);
        }

        protected void RequestTransitionBack()
        {
            GameStateMachine.Instance.RequestPreviousState();
        }

        public virtual void OnEnter(GameState lastState) { }
        public virtual void OnExit(GameState nextState) { }
        public virtual void OnUpdate() { }
        public virtual void OnFixedUpdate() { }

        /// <summary>
        /// These flags default to false unless a state overrides them.
        /// </summary>
        public virtual bool IsGameplay()
        {
            return false;
        }

        public virtual bool AllowChat()
        {
            return false;
        }

        public virtual bool ShouldRecordReplay()
        {
            return false;
        }
        
        /// <summary>
        /// Online players are shown by default; gear selection overrides this to hide them.
        /// </summary>
        public virtual bool OnlinePlayerVisible()
        {
            return true;
        }
        
    }
}
