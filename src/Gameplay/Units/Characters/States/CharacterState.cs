/*
 * Abstract base state that gives every character state its Character.
 */
using Core.States;

namespace Gameplay.Units.Characters.States
{
    public abstract class CharacterState : State
    {
        protected readonly Character Character;

        protected CharacterState(Character character)
        {
            Character = character;
        }
    }
}
