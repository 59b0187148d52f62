/*
 * Terminal empty state: entering drops the structure's resources, and exit does nothing.
 */
namespace Gameplay.Rebuilding.StateMachine.States
{
    public class EmptyState : StructureState
    {
        public override StructureStateType StateType => StructureStateType.Empty;
        private readonly Structure _structure;

        public EmptyState(Structure structure)
        {
            _structure = structure;
        }

        /// <summary>
        /// The default previous state here is Empty, not None as in the other states.
        /// </summary>
        public override void Enter(StructureStateType previousState = StructureStateType.Empty)
        {
            _structure.DropResources();
        }

        public override void Exit(StructureStateType nextState)
        {
        }
    }
}
