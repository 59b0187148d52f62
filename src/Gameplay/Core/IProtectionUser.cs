/*
 * Checks whether protection applies to a weapon, and absorbs an amount of damage.
 */
using Gameplay.Units.Equipment;

namespace Gameplay.Core
{
    public interface IProtectionUser
    {
        public bool CanProtectFrom(Weapon weapon);
        
        public void Protect(float damage);
    }
}
