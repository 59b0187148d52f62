/*
 * State machine that holds one instance per concrete State type. SetState switches the current
 * state, calls OnEnd on the old state and OnStart on the new one, then raises OnStateChange.
 * CustomUpdate calls Execute on the current state once per update. The idle state passed to the
 * constructor becomes current without an OnStart call.
 */
using System;
using System.Collections.Generic;
using Controllers;
using UnityEngine;

namespace Core.States
{
    public class StateMachine : IUpdatable
    {
        public State CurrentState { get; private set; }
        public State PreviousState { get; private set; }
        
        public event Action OnStateChange;
        
        /// <summary>
        /// Keyed by the runtime type of each state, so a lookup by a base type throws unless that
        /// exact type was added.
        /// </summary>
        private readonly Dictionary<Type, State> _states = new Dictionary<Type, State>();

        public StateMachine(State idleState)
        {
            AddState(idleState);
            SetState(idleState);
        }

        public bool InState<T>() where T : State
        {
            return CurrentState is T;
        }

        public bool InState(StateType stateType)
        {
            return CurrentState.Type == stateType;
        }

        public T GetState<T>() where T : State
        {
            return GetState(typeof(T)) as T;
        }
        private State GetState(Type type)
        {
            if (_states.TryGetValue(type, out State state))
            {
                return state;
            }
            throw new InvalidOperationException("State machine don't contains state " + type.FullName);
        }

        public void AddState<T>(T state) where T : State
        {
            var type = state.GetType();
            if (_states.ContainsKey(type))
            {
                // A second state of the same type is ignored after this warning, and the first
                // instance stays registered.
                Debug.LogWarning(type.Name + " : State can't be added many times");
                return;
            }
            _states.Add(type, state);
        }
        
        public void SetState<T>() where T : State
        {
            var state = GetState<T>();
            SetState(state);
        }
        
        public void SetState(Type type)
        {
            var state = GetState(type);
            SetState(state);
        }

        public void SetPreviousState()
        {
            SetState(PreviousState);
        }

        private void SetState(State state)
        {
            // Setting the instance that is already current does nothing and raises no event.
            if (CurrentState == state)
                return;
            // Reached only on the first assignment, from the constructor, so the idle state never
            // gets OnStart.
            if (CurrentState == null)
            {
                CurrentState = state;
                return;
            }
            // CurrentState is switched before the callbacks run, so OnEnd and OnStart already see
            // the new state as current.
            PreviousState = CurrentState;
            CurrentState = state;
            PreviousState.OnEnd();
            CurrentState.OnStart();
            OnStateChange?.Invoke();
        }

        public void CustomUpdate()
        {
            CurrentState.Execute();
        }
    }
}
