/*
 * Keeps its data cast as LineMarkerData, which is null for other data types, moves itself first
 * among its siblings and clears rotation.
 */
using UnityEngine;

namespace Expedition.Markers
{
    public class LineMarker : DefaultMarker
    {
        public LineMarkerData Data { get; private set; }

        public override Marker Init(MarkerData data)
        {
            base.Init(data);
            Data = data as LineMarkerData;
            transform.SetSiblingIndex(0);
            transform.localRotation = Quaternion.identity;
            return this;
        }
    }
}
