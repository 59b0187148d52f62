/*
 * Target a shot can enter, with an optional collider, its transform and the point shots start
 * from.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Guns
{
    public interface IShotEnterable
    {
        [CanBeNull] public Collider Collider { get; }
        public Transform transform { get; }
        public Vector3 GetShotOrigin();
    }
}
