using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Data.ConvertedData
{
    /// <summary>
    /// Where a map object lies in world space: its footprint on the ground plane and the position
    /// of its game object (the footprint centre at ground level).
    /// </summary>
    public class UnitySpacePosition
    {
        public Polygon FoundationPolygon { get; }
        public Vector3 GameObjectPosition { get; }

        public UnitySpacePosition(Polygon foundationPolygon)
        {
            FoundationPolygon = foundationPolygon;
            var center = foundationPolygon.GetCenter();
            GameObjectPosition = new Vector3(center.x, 0f, center.y);
        }
    }
}
