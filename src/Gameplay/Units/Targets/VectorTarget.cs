/*
 * Fixed-point target whose position is the stored vector. Equality uses Unity's Vector3 ==, which
 * treats nearly equal vectors as equal, and a null other is never equal.
 */
using Gameplay.Units.Enemy.TargetAppetite;
using UnityEngine;

namespace Gameplay.Units.Targets
{
    public class VectorTarget : ITarget, System.IEquatable<VectorTarget>
    {
        public readonly Vector3 Target;

        public VectorTarget(Vector3 target)
        {
            Target = target;
        }
        
        public Vector3 Position => Target;

        public bool Equals(VectorTarget other)
        {
            return other != null && Target == other.Target;
        }
    }
}
