using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// Groups the roads by their "name" tag and finds the name of the road nearest to a point.
    /// </summary>
    public class StreetNamesGenerator : Generator, IHasResult<Dictionary<string, List<RoadData>>>
    {
        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;

        private readonly Dictionary<string, List<RoadData>> _streets = new Dictionary<string, List<RoadData>>();

        protected override Task GenerateAsync(CancellationToken token)
        {
            foreach (var road in _roadsDataGenerator.GetResult())
            {
                if (road.Tags == null || !road.Tags.TryGetValue("name", out var name) || string.IsNullOrEmpty(name))
                {
                    continue;
                }

                if (!_streets.TryGetValue(name, out var roads))
                {
                    _streets[name] = roads = new List<RoadData>();
                }

                roads.Add(road);
            }

            return Task.CompletedTask;
        }

        public Dictionary<string, List<RoadData>> GetResult() => _streets;

        /// <summary>
        /// The name of the nearest named road within the distance; null when there is none.
        /// </summary>
        public string GetNearestStreetName(Vector3 position, float maxDistance)
        {
            var point = new Vector2(position.x, position.z);
            string nearest = null;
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
