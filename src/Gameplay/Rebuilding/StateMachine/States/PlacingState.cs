/*
 * Minimal state for a structure being placed: it only reports Placing as its type and does nothing
 * on Enter or Exit.
 */
namespace Gameplay.Rebuilding.StateMachine.States
{
    public class PlacingState : StructureState
    {
        public override StructureStateType StateType => StructureStateType.Placing;

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
        }

        public override void Exit(StructureStateType nextState)
        {
        }
    }
}
