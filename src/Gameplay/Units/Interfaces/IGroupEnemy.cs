/*
 * Reports whether this object is attacking the given group.
 */
using UnityEngine;

namespace Gameplay.Units.Interfaces
{
    public interface IGroupEnemy
    {
        public bool IsAttacking( IGroup group );
    }
}
