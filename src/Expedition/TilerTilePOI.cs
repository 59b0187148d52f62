/*
 * Exposes a tile pivot as a point-of-interest icon source: one PoiData at the pivot carrying a
 * single fixed key-value tag, with volume and culling stored exactly as given.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData;
using UI.MapIcons;
using UnityEngine;

namespace Expedition
{
    public class TilerTilePoi : IPoiIcon
    {
        public List<PoiData> PointsOfInterest { get; }
        public Vector3 Pivot { get; }
        public float Volume { get; }
        public bool Culling { get; }

        public TilerTilePoi(Vector3 pivot, float volume, bool culling)
        {
            PointsOfInterest = new List<PoiData>
            {
                new PoiData(0, 0, pivot, new Dictionary<string, string> {{"SELROZO", "poi_expedition_tile"}})
            };
            Pivot = pivot;
            Volume = volume;
            Culling = culling;
        }
    }
}
