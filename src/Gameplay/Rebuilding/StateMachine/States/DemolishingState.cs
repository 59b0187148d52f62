/*
 * Minimal demolishing state that only reports its type; Enter and Exit do nothing, and the
 * building variant adds the behaviour.
 */
namespace Gameplay.Rebuilding.StateMachine.States
{
    public class DemolishingState : StructureState
    {
        public override StructureStateType StateType => StructureStateType.Demolishing;

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
        }

        public override void Exit(StructureStateType nextState)
        {
        }
    }
}
