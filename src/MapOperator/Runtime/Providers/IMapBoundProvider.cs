using UnityEngine;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// The playable rectangle of the map on the ground plane (x, z).
    /// </summary>
    public interface IMapBoundProvider
    {
        Rect GetBound();
    }
}
