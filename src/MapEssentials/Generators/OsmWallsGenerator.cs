/*
 * Builds wall pieces along OSM ways and areas tagged barrier=city_wall, ways first and then areas.
 * Each geometry is mapped to Unity XZ points, simplified, and split into consecutive segments that
 * WallConstructor turns into walls using one shared wall draft. Every piece is added to OsmWalls
 * and blocked on the world collision grid by its rotated box footprint. Each piece also gets an id
 * built from the OSM id, segment index and piece index. The task yields once per segment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.Building;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Collision;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Building;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Elevation;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using CancellationToken = System.Threading.CancellationToken;

namespace MapEssentials.Generators
{
    public class OsmWallsGenerator : CollidingMapObjectsGenerator
    {
        private readonly List<Wall> _wallsBuffer = new List<Wall>();
        private readonly List<Wall> _osmWalls = new List<Wall>();

        private readonly MapData _mapData;
        private readonly WallConstructor _wallConstructor;
        private readonly IPositionMapper _positionMapper;
        private readonly BuildingsConfig _buildingsConfig;
        [GeneratorInject(false)] private MergedElevationGenerator _terrainGenerator;
        [GeneratorInject(false)] private  WorldObjects _worldObjects;
        private PlaceableObjectDraft _wallDraft;

        protected override bool RunOnMainThread => true;

        /// <summary>
        /// buildingsConfig is passed to the base class and also returned by GetConfig.
        /// </summary>
        public OsmWallsGenerator(MapData mapData, WallConstructor wallConstructor, IPositionMapper positionMapper, BuildingsConfig buildingsConfig) : base(buildingsConfig)
        {
            _mapData = mapData;
            _wallConstructor = wallConstructor;
            _positionMapper = positionMapper;
            _buildingsConfig = buildingsConfig;
        }

        /// <summary>
        /// Read later by OsmWallsOnRoadsFinder and RemoveInvalidWallsAndOverlappingWallsBuildings,
        /// which removes entries from it.
        /// </summary>
        public List<Wall> OsmWalls => _osmWalls;

        protected override async Task GenerateAsync(CancellationToken token)
        {
            // Looked up once per run and reused for every wall segment.
            _wallDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById("bld_medieval_wall");
            foreach (var osmWay in _mapData.Ways)
            {
                if (osmWay.Tags.TryGetValue("barrier", out var barrier) && barrier.Equals("city_wall"))
                    await GenerateWall(osmWay, false);
            }
            
            foreach (var osmArea in _mapData.Areas)
            {
                if (osmArea.Tags.TryGetValue("barrier", out var barrier) && barrier.Equals("city_wall"))
                    await GenerateWall(osmArea, true);
            }
        }

        protected override MapObjectsGeneratorConfig GetConfig() => _buildingsConfig;

        private async Task GenerateWall(OsmWay osmWay, bool closed)
        {
            // Only the first polygon is used; geometry with fewer than two points produces no
            // walls.
            var geometry = osmWay.Geometry[0].Polygon;
            
            if (geometry.Points.Length > 1)
            {
                var pointsList = new List<Vector2>();
                for (var i = 0; i < geometry.Points.Length; i++)
                {
                    pointsList.Add(_positionMapper.ToUnitySpace(geometry.Points[i]).ToVector2XZ());
                }

                // Reduces the point list with tolerance 0.5 before splitting it into segments.
                var points = SimplifyLine.Simplify(pointsList, 0.5, true);
            
                for (var i = 0; i < points.Count - 1; i++)
                {
                    var a = points[i].ToVector3XZ();
                    var b = closed ? points.GetLooped(i + 1).ToVector3XZ() : points[i + 1].ToVector3XZ();
                
                    // Writes the pieces for segment a-b into _wallsBuffer, which the lines below
                    // read.
                    _wallConstructor.CreateWall(a, b,  _wallDraft, 1f,  _wallsBuffer);
                                
                    // Gives control back once per segment before the pieces are recorded.
                    await Task.Yield();

                    _osmWalls.AddRange(_wallsBuffer);
                
                    for (var j = 0; j < _wallsBuffer.Count; j++)
                    {
                        var wall = _wallsBuffer[j];
                        var t = wall.transform;
                        var position = wall.BoxCollider.bounds.center.ToVector2XZ();
                        // Half extents are the collider's half size scaled by local scale.
                        // Example: size (2,3,1) with scale (1,1,2) gives (1,1.5,1), which becomes
                        // (1,1) in XZ; the grid uses this with the Y rotation.
                        var size = Vector3.Scale(wall.BoxCollider.size * 0.5f, t.localScale).ToVector2XZ();
                        _worldObjects.CollisionGrid.Block(position, size, t.rotation.eulerAngles.y);
                        // Example: OSM id 42, segment 3, first piece gives "w_42-p_3-w_0".
                        wall.SetId($"w_{osmWay.OsmId}-p_{i}-w_{j}");
                    }
                }
            }
        }
    }
}
