/*
 * Wraps an OSM road with its centre-line points, its "highway" type, the lane count in each
 * direction and a padded bounding rectangle on the ground plane. The constructor has to run in
 * order: "oneway" sets the default lane total, the total sets the default per-direction counts,
 * and those counts set the road width that pads the bounds. The base class gets no
 * UnitySpacePosition.
 */
using System.Collections.Generic;
using System.Globalization;
using MapOperator.Runtime.Data.Dto;
using UnityEngine;

namespace MapOperator.Runtime.Data.ConvertedData
{
    /// <summary>
    /// A road center line in world space with its lanes read from the OSM tags ("lanes",
    /// "lanes:forward", "lanes:backward", "oneway").
    /// </summary>
    public class RoadData : MapObjectData
    {
        public List<Vector3> Positions { get; }
        public string Type { get; }
        public int ForwardLanes { get; }
        public int BackwardLanes { get; }
        public float DefaultLaneThickness { get; }
        public Rect Bounds { get; }

        public RoadData(OsmObject source, List<Vector3> positions, float defaultLaneThickness = 3f) : base(source, null)
        {
            Positions = positions;
            DefaultLaneThickness = defaultLaneThickness;
            Type = source.Tags != null && source.Tags.TryGetValue("highway", out var highway) ? highway : string.Empty;
            // Only "yes" or "1" count as one-way; "-1", "true" or a missing tag make the road
            // two-way.
            bool oneWay = source.Tags != null && source.Tags.TryGetValue("oneway", out var value) && (value == "yes" || value == "1");
            // Defaults to one lane one-way, two lanes two-way.
            int lanes = ReadInt("lanes", oneWay ? 1 : 2);
            // Two-way forward lanes take the larger half: lanes=3 gives forward 3−1=2 and backward
            // 1. lanes=0 still gives forward 1 and backward 0.
            ForwardLanes = ReadInt("lanes:forward", oneWay ? lanes : Mathf.Max(1, lanes - lanes / 2));
            // Each direction's tag overrides its own side only, so forward plus backward need not
            // equal "lanes".
            BackwardLanes = ReadInt("lanes:backward", oneWay ? 0 : lanes / 2);
            // The margin is half the width: 1+1 lanes at 3 m make 6 m, so the centre line is
            // padded by 3 m on each side.
            Bounds = ComputeBounds(positions, GetRoadThickness() * 0.5f);
        }

        /// <summary>
        /// Full width of the road: all lanes times the lane width.
        /// </summary>
        public float GetRoadThickness() => Mathf.Max(1, ForwardLanes + BackwardLanes) * DefaultLaneThickness;

        /// <summary>
        /// A negative or unreadable value, such as "2;3", returns the fallback.
        /// </summary>
        private int ReadInt(string key, int fallback)
        {
            if (Tags != null && Tags.TryGetValue(key, out var text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) && number >= 0)
            {
                return number;
            }

            return fallback;
        }

        private static Rect ComputeBounds(List<Vector3> positions, float margin)
        {
            // With no points the result is a zero-sized Rect at the origin.
            if (positions.Count == 0)
            {
                return default;
            }

            // Roads lie in the XZ plane, so the Rect's y axis holds world z.
            float minX = positions[0].x, maxX = positions[0].x, minZ = positions[0].z, maxZ = positions[0].z;
            foreach (var p in positions)
            {
                minX = Mathf.Min(minX, p.x);
                maxX = Mathf.Max(maxX, p.x);
                minZ = Mathf.Min(minZ, p.z);
                maxZ = Mathf.Max(maxZ, p.z);
            }

            return Rect.MinMaxRect(minX - margin, minZ - margin, maxX + margin, maxZ + margin);
        }
    }
}
