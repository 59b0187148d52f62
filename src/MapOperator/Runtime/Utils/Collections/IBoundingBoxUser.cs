using RBush;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Collections
{
    /// <summary>
    /// An object with an axis-aligned box on the ground plane (x, z), indexable by RTree. The
    /// spatial envelope is taken from AABB each time it is read.
    /// </summary>
    public interface IBoundingBoxUser : ISpatialData
    {
        Rect AABB { get; }

        ref readonly Envelope ISpatialData.Envelope => ref EnvelopeCache.Get(this);
    }
}
