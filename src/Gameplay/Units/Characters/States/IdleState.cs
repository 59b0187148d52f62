/*
 * Idle state. Movement is enabled only while it is active and is updated by it, and the character
 * picks up resources from abandoned buildings if its draft allows.
 */
using Core.States;

namespace Gameplay.Units.Characters.States
{
    public class IdleState : CharacterState
    {
        public IdleState(Character character) : base(character)
        {
        }

        public override StateType Type => StateType.Idle;

        public override void OnStart()
        {
            Character.Movement.enabled = true;
        }

        public override void Execute()
        {
            Character.Movement.CustomUpdate();

            if (Character.Draft.CanPickUpItems)
                Character.TryTakeResourceFromAbandonBuilding();
        }

        public override void OnEnd()
        {
            Character.Movement.enabled = false;
        }
    }
}
