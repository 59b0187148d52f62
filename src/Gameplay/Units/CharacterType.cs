/*
 * Kind of character, human as the zero default or infected.
 */
namespace Gameplay.Units
{
    public enum CharacterType
    {
        Human=0,
        Infected=1
    }
}
