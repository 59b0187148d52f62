/*
 * Serializable float appetite weight attached to one target type.
 */
using System;

namespace Gameplay.Units.Enemy
{
    [Serializable]
    public struct TargetTypeAppetite
    {
        public TargetType Type;
        public float Appetite;
    }
}
