/*
 * Answers what covers a point of the XZ ground plane. GenerateAsync only gathers water outlines
 * from the map areas. GetLandType then tests buildings, then roads, then those water polygons, and
 * returns the first match. Calls made before generation find no water and report Ground in its
 * place. Each query scans the buildings linearly, along with the roads the road lookup returns for
 * the point.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Terrains
{
    /// <summary>
    /// Tells what covers a point of the ground plane: a building footprint, a road (within half its
    /// width of the center line), water, or plain ground.
    /// </summary>
    public class LandTypeGridGenerator : Generator
    {
        /// <summary>
        /// Both injected generators are null-checked in GetLandType, so either may be absent, and
        /// that kind of cover is then never reported.
        /// </summary>
        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;
        [GeneratorInject(false)] private MapData _mapData;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;

        /// <summary>
        /// Only the outer ring of each water area is kept, so holes such as islands still count as
        /// water.
        /// </summary>
        private readonly List<Polygon> _water = new List<Polygon>();

        protected override Task GenerateAsync(CancellationToken token)
        {
            foreach (var area in _mapData.Areas)
            {
                // The water test here accepts only a water key or natural=water. It is narrower
                // than WaterMeshes.IsWater, so bay, reservoir, basin and riverbank areas are not
                // reported as water.
                bool water = area.Tags != null && (area.Tags.ContainsKey("water") || area.Tags.TryGetValue("natural", out var natural) && natural == "water");
                // Only the first geometry of an area is used.
                if (!water || area.Geometry.Length == 0)
                {
                    continue;
                }

                var outline = new List<Vector2>();
                foreach (var point in area.Geometry[0].Polygon.Points)
                {
                    var position = _positionMapper.ToUnitySpace(point);
                    outline.Add(new Vector2(position.x, position.z));
                }

                // Outlines with fewer than three projected points cannot enclose anything and are
                // dropped.
                if (outline.Count >= 3)
                {
                    _water.Add(new Polygon(outline));
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The order of the tests sets priority. A point on a building that stands in a water area
        /// returns Building, and a road over water returns Road.
        /// </summary>
        public LandType GetLandType(Vector2 point)
        {
            if (_buildingsGenerator != null)
            {
                foreach (var building in _buildingsGenerator.Buildings)
                {
                    // The bounding-box test is a cheap pre-filter that skips the polygon test for
                    // most buildings.
                    if (building.AABB.Contains(point) && building.Data.UnitySpacePosition.FoundationPolygon.Contains(point))
                    {
                        return LandType.Building;
                    }
                }
            }

            if (_roadsDataGenerator != null)
            {
                // A zero-size rect at the point limits the segment tests to the roads that the
                // lookup reports there.
                foreach (var road in _roadsDataGenerator.GetRoadsIn(new Rect(point, Vector2.zero)))
                {
                    // Example: a road 6 units thick has halfWidth 3. A point 2.5 units from any of
                    // its center-line segments is Road, and one 3.5 units away is not.
                    float halfWidth = road.GetRoadThickness() * 0.5f;
                    // Consecutive positions form segments, so a road with fewer than two positions
                    // never matches.
                    for (int i = 0; i + 1 < road.Positions.Count; i++)
                    {
                        var segment = new Segment2(new Vector2(road.Positions[i].x, road.Positions[i].z), new Vector2(road.Positions[i + 1].x, road.Positions[i + 1].z));
                        if (Distance.PointSegment(point, segment) <= halfWidth)
                        {
                            return LandType.Road;
                        }
                    }
                }
            }

            foreach (var water in _water)
            {
                if (water.Contains(point))
                {
                    return LandType.Water;
                }
            }

            return LandType.Ground;
        }

        /// <summary>
        /// Drops the height and tests the x/z projection of a world position.
        /// </summary>
        public LandType GetLandType(Vector3 position) => GetLandType(new Vector2(position.x, position.z));
    }
}
