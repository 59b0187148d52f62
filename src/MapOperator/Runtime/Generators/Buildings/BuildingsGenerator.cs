/*
 * A main-thread generator that walks MapData's buildings in order. It projects each outer ring
 * through the position mapper into the XZ plane, simplifies it and filters it. Each kept building
 * gets a BuildingData, a Building and a game object under the holder's Building parent, and is
 * recorded in both the list and the id map. Only Geometry[0]'s outer ring is used, so holes and
 * further polygons are ignored. With no config, buildings take the default height and are neither
 * simplified nor filtered by size. With no tile grid, there is no border check.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Building;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Buildings
{
    /// <summary>
    /// Turns the OSM buildings of the map data into buildings in world space, each with a game
    /// object under "MapObjects/Buildings", added to the map objects. Footprints are simplified by the config tolerance and
    /// ones smaller than the minimum surface are skipped, and so are ones centred on the grid's border.
    /// </summary>
    public class BuildingsGenerator : Generator
    {
        [GeneratorInject(false)] private MapData _mapData;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject(false)] private BuildingsConfig _config;
        [GeneratorInject(false)] private MapObjectsHolder _holder;
        [GeneratorInject(false)] private TileGrid _tileGrid;

        private readonly List<Building> _buildings = new List<Building>();
        private readonly Dictionary<long, Building> _byId = new Dictionary<long, Building>();

        public List<Building> Buildings => _buildings;

        /// <summary>
        /// Creating and parenting GameObjects is a Unity main-thread operation.
        /// </summary>
        protected override bool RunOnMainThread => true;

        /// <summary>
        /// Filled during GenerateAsync; it is empty before generation runs.
        /// </summary>
        public bool TryGetBuilding(long id, out Building building) => _byId.TryGetValue(id, out building);

        protected override async Task GenerateAsync(CancellationToken token)
        {
            ProgressDescription = "Data";
            var parent = _holder.GetParent<Building>();
            var osmBuildings = _mapData.Buildings;
            float defaultHeight = _config != null ? _config.DefaultHeight : BuildingData.DefaultHeight;
            float tolerance = _config != null ? _config.SimplificationTolerance : 0f;
            float minSurface = _config != null ? _config.MinSurface : 0f;
            for (int i = 0; i < osmBuildings.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var osmBuilding = osmBuildings[i];
                // Skips buildings with no geometry or with an outer ring of fewer than three
                // points.
                if (osmBuilding.Geometry.Length == 0 || osmBuilding.Geometry[0].Polygon.Points.Length < 3)
                {
                    continue;
                }

                var outline = new List<Vector2>();
                foreach (var point in osmBuilding.Geometry[0].Polygon.Points)
                {
                    // The mapped world x and z become the footprint's x and y.
                    var position = _positionMapper.ToUnitySpace(point);
                    outline.Add(new Vector2(position.x, position.z));
                }

                // Outlines of four points or fewer keep all their corners.
                if (tolerance > 0f && outline.Count > 4)
                {
                    outline = SimplifyLine.Simplify(outline, tolerance, true);
                }

                var polygon = new Polygon(outline);
                // Drops footprints that simplification cut below three nodes, that are smaller
                // than minSurface, or whose centre falls outside the grid bound, which is
                // recomputed for each building.
                if (polygon.Nodes.Count < 3 || polygon.Area < minSurface || (_tileGrid != null && !_tileGrid.GetGridBound(_positionMapper).Contains(polygon.GetCenter())))
                {
                    continue;
                }

                var building = new Building(new BuildingData(osmBuilding, new UnitySpacePosition(polygon), defaultHeight));
                var gameObject = new GameObject($"Building_{building.ID}");
                gameObject.transform.SetParent(parent, false);
                // The game object sits at the footprint centre at ground level.
                gameObject.transform.position = building.Data.UnitySpacePosition.GameObjectPosition;
                building.GameObject = gameObject;
                _buildings.Add(building);
                _byId[building.ID] = building;
                // i/Count, so progress stays below 1 and moves only when a building is kept.
                Progress = (float)i / osmBuildings.Count;
                // Reached only for kept buildings, so the yield to the frame loop happens only
                // when the building at index 199, 399 and so on is kept.
                if (i % 200 == 199)
                {
                    await Task.Yield();
                }
            }

            ProgressDescription = "Addition";
        }
    }
}
