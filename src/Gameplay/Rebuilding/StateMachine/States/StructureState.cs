/*
 * Base for structure states. The state machine sets the shared data through
 * AddStateMachineSharedData. EnterSilently does nothing unless a state overrides it.
 */
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public abstract class StructureState
    {
        protected StateMachineSharedData StateMachineSharedData;
        public abstract StructureStateType StateType { get; }
        public abstract void Enter(StructureStateType previousState = StructureStateType.None);
        public abstract void Exit(StructureStateType nextState);

        public void AddStateMachineSharedData(StateMachineSharedData stateMachineSharedData)
        {
            StateMachineSharedData = stateMachineSharedData;
        }

        public virtual void EnterSilently(StructureStateType previousState = StructureStateType.None) {}
    }
}
