/*
 * Marker data carrying a single Vector3 named Points alongside the marker ID.
 */
using UnityEngine;

namespace Expedition.Markers
{
    public class LineMarkerData : MarkerData
    {
        public Vector3 Points { get;private set; }

        public LineMarkerData(MarkerID id, Vector3 points) : base(id)
        {
            Points = points;
        }
    }
}
