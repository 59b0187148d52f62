/*
 * Groups the roads from RoadsDataGenerator into streets by their "name" tag. When a
 * MapObjectsHolder is bound, each street gets a StreetName label at the halfway point of its
 * longest road. GetNearestStreetName later searches the grouped roads segment by segment in the XZ
 * plane. Labels are created as GameObjects, so the generator runs on the main thread.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// Groups the roads by their "name" tag, labels each street at the middle of its longest road
    /// (under "MapObjects/StreetNames") and finds the name of the road nearest to a point.
    /// </summary>
    public class StreetNamesGenerator : Generator, IHasResult<Dictionary<string, List<RoadData>>>
    {
        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;
        /// <summary>
        /// Optional: without a holder the streets are still grouped and returned, but no labels are
        /// made.
        /// </summary>
        [GeneratorInject(false)] private MapObjectsHolder _holder;

        private readonly Dictionary<string, List<RoadData>> _streets = new Dictionary<string, List<RoadData>>();

        protected override Task GenerateAsync(CancellationToken token)
        {
            foreach (var road in _roadsDataGenerator.GetResult())
            {
                // Roads without tags, without a "name" key or with an empty name belong to no
                // street.
                if (road.Tags == null || !road.Tags.TryGetValue("name", out var name) || string.IsNullOrEmpty(name))
                {
                    continue;
                }

                // Names are compared exactly, so roads with the same name join one street wherever
                // they lie.
                if (!_streets.TryGetValue(name, out var roads))
                {
                    _streets[name] = roads = new List<RoadData>();
                }

                roads.Add(road);
            }

            if (_holder != null)
            {
                foreach (var street in _streets)
                {
                    PlaceLabel(street.Key, street.Value);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Unity objects are created in PlaceLabel, and the Unity API is used from the main thread.
        /// </summary>
        protected override bool RunOnMainThread => true;

        private void PlaceLabel(string name, List<RoadData> roads)
        {
            RoadData longest = null;
            // Starting below zero lets a road of length 0 still be chosen; on equal lengths the
            // first road is kept.
            float longestLength = -1f;
            foreach (var road in roads)
            {
                float length = GetLength(road.Positions);
                if (length > longestLength)
                {
                    longest = road;
                    longestLength = length;
                }
            }

            if (longest == null || longest.Positions.Count == 0)
            {
                return;
            }

            // The label goes at half the longest road's length, measured along the line by
            // GetMiddle.
            var label = new StreetName(longest.Id, name, GetMiddle(longest.Positions, longestLength * 0.5f));
            label.GameObject = new GameObject(name);
            // Parented without keeping world position, then the world position is set directly to
            // the label's point.
            label.GameObject.transform.SetParent(_holder.GetParent<StreetName>(), false);
            label.GameObject.transform.position = label.Position;
            _holder.Add(label);
        }

        /// <summary>
        /// Sum of the segment lengths; 0 for fewer than two points.
        /// </summary>
        private static float GetLength(List<Vector3> positions)
        {
            float length = 0f;
            for (int i = 0; i + 1 < positions.Count; i++)
            {
                length += Vector3.Distance(positions[i], positions[i + 1]);
            }

            return length;
        }

        /// <summary>
        /// The point at the given distance along the line.
        /// </summary>
        private static Vector3 GetMiddle(List<Vector3> positions, float distance)
        {
            // Walks the segments, subtracting each length until the remaining distance fits in
            // one, then interpolates. Points (0,0,0), (4,0,0), (4,0,6) and distance 5: the first
            // step is 4, leaving 1; the next step is 6, so the result is Lerp at 1/6, which is
            // (4,0,1).
            for (int i = 0; i + 1 < positions.Count; i++)
            {
                float step = Vector3.Distance(positions[i], positions[i + 1]);
                // The step > 0 check skips zero-length segments, where distance / step would
                // divide by zero.
                if (distance <= step && step > 0f)
                {
                    return Vector3.Lerp(positions[i], positions[i + 1], distance / step);
                }

                distance -= step;
            }

            // Reached when the distance is beyond the line's length, for example through float
            // rounding; the last point is returned.
            return positions[positions.Count - 1];
        }

        public Dictionary<string, List<RoadData>> GetResult() => _streets;

        /// <summary>
        /// The name of the nearest named road within the distance; null when there is none.
        /// </summary>
        public string GetNearestStreetName(Vector3 position, float maxDistance)
        {
            // Height is ignored; distances are measured on the ground plane.
            var point = new Vector2(position.x, position.z);
            string nearest = null;
            // Only segments no farther than maxDistance can win. With <=, a later segment at an
            // equal distance replaces the earlier match.
            float best = maxDistance;
            foreach (var street in _streets)
            {
                foreach (var road in street.Value)
                {
                    for (int i = 0; i + 1 < road.Positions.Count; i++)
                    {
                        var segment = new Segment2(new Vector2(road.Positions[i].x, road.Positions[i].z), new Vector2(road.Positions[i + 1].x, road.Positions[i + 1].z));
                        float distance = Distance.PointSegment(point, segment);
                        if (distance <= best)
                        {
                            best = distance;
                            nearest = street.Key;
                        }
                    }
                }
            }

            return nearest;
        }
    }
}
