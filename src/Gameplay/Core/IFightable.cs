/*
 * Asks whether player enemies, optionally checked for visibility, or infected are inside.
 */
namespace Gameplay.Core
{
    public interface IFightable
    {
        bool ArePlayerEnemiesInside(bool checkVisibility = false);
        bool AreInfectedInside();
    }
}
