/*
 * Turns each OSM road of the map data into a RoadData whose positions are the first geometry's
 * polygon points mapped to Unity space. Roads with fewer than two mapped points are dropped. Other
 * generators read the kept roads through GetResult, or only those whose bounds overlap a rectangle
 * through GetRoadsIn.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// Converts the OSM roads of the map data to world-space center lines.
    /// </summary>
    public class RoadsDataGenerator : Generator, IHasResult<List<RoadData>>
    {
        [GeneratorInject(false)] private MapData _mapData;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject(false)] private NavigationConfig _config;

        private readonly List<RoadData> _roads = new List<RoadData>();

        protected override Task GenerateAsync(CancellationToken token)
        {
            // The NavigationConfig injection is optional; without one every road gets a lane width
            // of 3.
            float laneWidth = _config != null ? _config.LaneWidth : 3f;
            var roads = _mapData.Roads;
            for (int i = 0; i < roads.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var road = roads[i];
                // Roads without geometry are skipped, and only the first geometry entry of a road
                // is used below.
                if (road.Geometry.Length == 0)
                {
                    continue;
                }

                var positions = new List<Vector3>();
                foreach (var point in road.Geometry[0].Polygon.Points)
                {
                    positions.Add(_positionMapper.ToUnitySpace(point));
                }

                // A single point cannot form a line, so such roads are not kept.
                if (positions.Count > 1)
                {
                    _roads.Add(new RoadData(road, positions, laneWidth));
                }

                // Progress is i / count, so it stops at (n-1)/n: with 4 roads it reports 0, 0.25,
                // 0.5, 0.75.
                Progress = (float)i / roads.Count;
            }

            return Task.CompletedTask;
        }

        public List<RoadData> GetResult() => _roads;

        public List<RoadData> GetRoadsIn(Rect rect)
        {
            // Inclusive overlap test on both axes, so a road whose bounds only touch the
            // rectangle's edge is returned too.
            return _roads.FindAll(road => road.Bounds.xMin <= rect.xMax && road.Bounds.xMax >= rect.xMin && road.Bounds.yMin <= rect.yMax && road.Bounds.yMax >= rect.yMin);
        }
    }
}
