using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// A generated object that takes room on the ground plane, with its box there (x, z).
    /// </summary>
    public abstract class CollidingMapObject : MapObject
    {
        public Rect AABB { get; protected set; }
    }
}
