/*
 * Takes hit points away with a reason, and reports whether the owner is dead.
 */
namespace Gameplay.Units
{
    public interface IHealthUser
    {
        void SubtractHp(float amount, SubtractionHpReason deathReason, bool possibleSoldierTarget = false);

        bool IsDead();
    }
}
