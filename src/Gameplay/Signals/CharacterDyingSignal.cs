/*
 * Immutable message reporting that a character is dying; Silent defaults to false when the caller
 * omits it.
 */
using Gameplay.Units;
using Gameplay.Units.Characters;

namespace Gameplay.Signals {
    public readonly struct CharacterDyingSignal {
        public readonly Character Character;
        public readonly bool Silent;

        public CharacterDyingSignal(Character character, bool silent = false) {
            Character = character;
            Silent = silent;
        }
    }
}
