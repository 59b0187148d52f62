/*
 * Turns road centre lines into flat polygon meshes and places them in the scene as hidden walkable
 * surfaces for Recast navigation mesh building. The nested BridgeMeshesGenerator reads the roads
 * from RoadsDataGenerator and keeps only the valid road types. It widens each road by its
 * lane-based thickness with Clipper and tessellates the outline into a MeshDraft, collecting the
 * drafts in its Meshes list. BridgeNavMesh has that generator injected, runs on the main thread,
 * and wraps every draft in a GameObject carrying a RecastMeshObj.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Clipper;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.LibTessDotNet;
using MapOperator.Runtime.Utils.Mesh;
using Pathfinding;
using Clipper2Lib;
using UnityEngine;
using Sirenix.OdinInspector;
using MapOperator.Runtime.Providers;
using Utilities.Grids;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;

namespace MapEssentials.Generators
{
    public class BridgeNavMesh : Generator
    {
        /// <summary>
        /// Supplies the drafts read in GenerateAsync; its Meshes list must already be filled when
        /// this generator runs, since the loop only reads it.
        /// </summary>
        [GeneratorInject(false)] private BridgeMeshesGenerator _bridgeMeshesGenerator;

        /// <summary>
        /// Scene parent for every created mesh object, taken once in the constructor from the
        /// holder's RecastMeshObj parent.
        /// </summary>
        private Transform _parent;

        /// <summary>
        /// True because GenerateAsync creates GameObjects and components and assigns Unity meshes,
        /// which Unity allows only on the main thread.
        /// </summary>
        protected override bool RunOnMainThread => true;
        public override bool BeforeNavigation => true;

        public BridgeNavMesh(MapObjectsHolder mapObjectsHolder)
        {
            _parent = mapObjectsHolder.GetParent<RecastMeshObj>();
        }

        /// <summary>
        /// Each draft becomes its own GameObject, so one road yields one RecastMeshObj; all work is
        /// synchronous and the returned task is already complete.
        /// </summary>
        protected override Task GenerateAsync(CancellationToken token)
        {
            foreach (var mesh in _bridgeMeshesGenerator.Meshes)
            {
                GameObject meshObject = new GameObject(mesh.name);
                meshObject.transform.SetParent(_parent);
                // The renderer is disabled so the road surface is never drawn; the object exists
                // to feed its mesh to the RecastMeshObj added below.
                meshObject.AddComponent<MeshRenderer>().enabled = false;
                // The drafts are built from 2D XZ outlines, so this offset alone sets the height
                // of the walkable surface.
                meshObject.transform.position = new Vector3(0, 0.21f, 0);
                MeshFilter meshFilter = meshObject.AddComponent<MeshFilter>();
                Mesh meshUnity = mesh.ToMesh(true);
                // Normals and bounds are recomputed after conversion; the Optimize calls that
                // follow only reorder index and vertex data and leave the shape unchanged.
                meshUnity.RecalculateNormals();
                meshUnity.RecalculateBounds();
                meshUnity.OptimizeIndexBuffers();
                meshUnity.OptimizeReorderVertexBuffer();
                meshUnity.Optimize();
                meshFilter.mesh = meshUnity;
                // Static, solid, walkable surface with surface tag 29, so the Recast scan treats
                // each road mesh as walkable ground carrying that tag.
                RecastMeshObj recastMesh = meshObject.AddComponent<RecastMeshObj>();
                recastMesh.mode = RecastMeshObj.Mode.WalkableSurfaceWithTag;
                recastMesh.dynamic = false;
                recastMesh.surfaceID = 29;
                recastMesh.solid = true;
            }

            return Task.CompletedTask;
        }


        /// <summary>
        /// Builds the road surface drafts. GenerateAsync calls only GenerateMeshPerRode; the other
        /// builders lay out the same roads differently: one merged mesh, one mesh per 128-unit
        /// tile, or one box transform per segment.
        /// </summary>
        private class BridgeMeshesGenerator : Generator
        {
            [GeneratorInject(false)] private NavigationConfig _navigationConfig;
            [GeneratorInject(false)] private NavigationTagsGenerator _navigationTagsGenerator;
            [GeneratorInject(false)] private RoadsDataGenerator _roadsDataGenerator;
            [GeneratorInject(false)] private IMapBoundProvider _mapBoundProvider;
            [GeneratorInject(false)] private TileGrid _tileGrid;
            [GeneratorInject(false)] private IPositionMapper _positionMapper;

            /// <summary>
            /// Drafts are only appended here, never removed, so another run adds to the previous
            /// set; BridgeNavMesh reads this list.
            /// </summary>
            public readonly List<MeshDraft> Meshes = new List<MeshDraft>();
            /// <summary>
            /// One TRS matrix per road segment, filled by GeneratePerCubes.
            /// </summary>
            public readonly List<Matrix4x4> Cubes = new List<Matrix4x4>();

            /// <summary>
            /// Inflated outline per road, written by GenerateRoadPolygon and read per tile in
            /// GenerateMeshOnTiles; TryAdd keeps the first outline if a road is added twice.
            /// </summary>
            private readonly System.Collections.Concurrent.ConcurrentDictionary<RoadData, Paths64> _roadsPolygons = new System.Collections.Concurrent.ConcurrentDictionary<RoadData, Paths64>();

            /// <summary>
            /// Edge length in world units of one square tile in GenerateMeshOnTiles.
            /// </summary>
            private const float TileSize = 128;

            public override bool BeforeNavigation => true;

            /// <summary>
            /// Runs GenerateMeshPerRode synchronously; nothing is awaited, so the task completes
            /// once every road has been processed.
            /// </summary>
            protected override async Task GenerateAsync(CancellationToken token)
            {
                GenerateMeshPerRode();
            }

            /// <summary>
            /// Approximates each valid road by one box per segment. Example: points (0,0,0) and
            /// (0,0,10) with thickness 6 give a matrix centred at (0,0,5), facing +Z, scaled
            /// (6,1,10).
            /// </summary>
            private void GeneratePerCubes()
            {
                var roads = _roadsDataGenerator.GetResult();

                for (int k = 0; k < roads.Count; k++)
                {
                    var roadData = roads[k];
                    if (!_navigationConfig.roadsConfig.ValidRoadType(roadData))
                        continue;

                    float thickness = GetRoadThickness(roadData);

                    // Positions.Count - 1 segments, so a road with fewer than two points adds
                    // nothing.
                    for (int i = 0; i < roadData.Positions.Count - 1; i++)
                    {
                        Vector3 dif = roadData.Positions[i + 1] - roadData.Positions[i];
                        float length = dif.magnitude;

                        Cubes.Add(Matrix4x4.TRS(Vector3.Lerp(roadData.Positions[i], roadData.Positions[i + 1], 0.5f),
                            Quaternion.LookRotation(dif.normalized),
                            new Vector3(thickness, 1, length)));
                    }
                }
            }


            /// <summary>
            /// One mesh per valid road: the XZ centre line is inflated into a closed outline and
            /// tessellated. Progress is i / count, so with 4 roads it reports 0, 0.25, 0.5 and 0.75
            /// and never reaches 1 here.
            /// </summary>
            private void GenerateMeshPerRode()
            {
                var roads = _roadsDataGenerator.GetResult();

                Paths64 path = new Paths64();


                for (int i = 0; i < roads.Count; i++)
                {
                    var roadData = roads[i];
                    Progress = i / (float)roads.Count;
                    if (!_navigationConfig.roadsConfig.ValidRoadType(roadData)) continue;

                    // The same Paths64 is reused, so it is cleared to hold only the current road
                    // as the single inflate input.
                    path.Clear();
                    path.Add(roadData.Positions.ToVectors2XZ().ToPath64());

                    // The offset is scaled by 10000 * 100 to match the integer scaling of
                    // ToPath64. Half the thickness is passed as the offset here, as in the other
                    // variants.
                    var inflatePaths = Clipper.InflatePaths(path, GetRoadThickness(roadData) * 0.5f * 10000 * 100, JoinType.Square, EndType.Square);

                    Tessellator teselatot = new Tessellator();

                    foreach (var polygon in inflatePaths)
                    {
                        var vectors = polygon.ToVector2Path();
                        // Each contour's point order is reversed before tessellation, the same
                        // step GenerateMeshOnTiles applies, so drafts from both builders get the
                        // same orientation.
                        vectors.Reverse();
                        teselatot.AddContour(vectors);
                    }

                    teselatot.Tessellate();
                    MeshDraft road = teselatot.ToMeshDraftXZ();
                    // Named by the road's OsmId, so each GameObject created in BridgeNavMesh can
                    // be matched to its road.
                    road.name = $"Road_{roadData.OsmId}";
                    Meshes.Add(road);
                }
            }


            /// <summary>
            /// Unions all inflated roads into a single mesh named Road_All. NonZero fill merges
            /// overlapping outlines, so crossings become one shape rather than stacked triangles.
            /// It takes the width from RoadData's own GetRoadThickness, not the method in this
            /// class. If Execute fails, the tessellator gets no polygons but a draft is still
            /// added.
            /// </summary>
            private void GenerateOneMesh()
            {
                Paths64 path = new Paths64();
                var roads = _roadsDataGenerator.GetResult();
                Clipper64 clipper = new Clipper64();
                for (int i = 0; i < roads.Count; i++)
                {
                    var roadData = roads[i];
                    Progress = i / (float)roads.Count;
                    if (!_navigationConfig.roadsConfig.ValidRoadType(roadData)) continue;

                    path.Clear();
                    path.Add(roadData.Positions.ToVectors2XZ().ToPath64());

                    var inflatePaths =
                        Clipper.InflatePaths(path, roadData.GetRoadThickness() * 0.5f * 10000 * 100, JoinType.Square, EndType.Square);
                    clipper.AddSubject(inflatePaths);
                }

                Tessellator teselatot = new Tessellator();
                PolyTree64 polyTree = new PolyTree64();

                if (clipper.Execute(ClipType.Union, FillRule.NonZero, polyTree))
                {
                    var polygons = polyTree.ToPolygons();

                    foreach (var polygon in polygons)
                    {
                        teselatot.AddPolygon(polygon, true);
                    }
                }

                teselatot.Tessellate();
                MeshDraft road = teselatot.ToMeshDraftXZ();

                road.name = "Road_All";
                Meshes.Add(road);
            }


            /// <summary>
            /// Cuts the road surface into square tiles. Outlines are computed once per valid road,
            /// then each tile intersects the outlines of the roads GetRoadsIn reports for it with
            /// the tile rectangle. gridSize comes from the bound width and is used for both axes: a
            /// width of 1000 gives ceil(1000 / 128) = 8, so 64 tiles.
            /// </summary>
            private async Task GenerateMeshOnTiles()
            {
                Clipper64 clipper = new Clipper64();
                Rect rect = _tileGrid.GetGridBound(_positionMapper, false);
                int gridSize = Mathf.CeilToInt(rect.width / TileSize);

                var roads = _roadsDataGenerator.GetResult();
                // Indexed by road position, so skipped roads leave null slots that are filtered
                // out before WhenAll.
                var roadsPolygonTasks = new Task[roads.Count];
                for (int i = 0; i < roads.Count; i++)
                {
                    var roadData = roads[i];
                    if (!_navigationConfig.roadsConfig.ValidRoadType(roadData)) continue;
                    roadsPolygonTasks[i] = GenerateRoadPolygon(roadData);
                }

                await Task.WhenAll(roadsPolygonTasks.Where(task => task != null));

                for (int i = 0; i < gridSize; i++)
                {
                    for (int j = 0; j < gridSize; j++)
                    {
                        Rect tileRect = new Rect(GridHelper.CellToWorldPosition(i, j, TileSize).ToVector2XZ(),
                            new Vector2(TileSize, TileSize));

                        var tileRoads = _roadsDataGenerator.GetRoadsIn(tileRect);

                        // Cleared for each tile so subjects and the clip rectangle from the
                        // previous tile do not carry over.
                        clipper.Clear();
                        foreach (var road in tileRoads)
                        {
                            if (!_navigationConfig.roadsConfig.ValidRoadType(road)) continue;
                            clipper.AddSubject(_roadsPolygons[road]);
                        }

                        List<Vector2> rectPolygon = new List<Vector2>()
                        {
                            new Vector2(tileRect.x, tileRect.y),
                            new Vector2(tileRect.x, tileRect.y + tileRect.height),
                            new Vector2(tileRect.x + tileRect.width, tileRect.y + tileRect.height),
                            new Vector2(tileRect.x + tileRect.width, tileRect.y)
                        };

                        clipper.AddClip(rectPolygon.ToPath64());
                        PolyTree64 polyTree = new PolyTree64();
                        // Intersection with the rectangle trims outlines to the tile, so a road
                        // spanning several tiles is split along tile edges; a tile with no overlap
                        // produces no draft.
                        if (clipper.Execute(ClipType.Intersection, FillRule.NonZero, polyTree) && polyTree.Count != 0)
                        {
                            Tessellator tessellator = new Tessellator();
                            for (int k = 0; k < polyTree.Count; k++)
                            {
                                var pathVectors = polyTree[k].Polygon.ToVector2Path();

                                pathVectors.Reverse();
                                // Empty contours are skipped here, and RemoveEmptyPolygons asks
                                // the tessellator to drop empty polygons as well.
                                if (pathVectors.Count < 1)
                                    continue;
                                tessellator.AddContour(pathVectors);
                            }

                            tessellator.RemoveEmptyPolygons = true;

                            tessellator.Tessellate();
                            MeshDraft road = tessellator.ToMeshDraftXZ();

                            road.name = $"Road_{i}_{j}";
                            Meshes.Add(road);
                        }
                    }
                }
            }

            /// <summary>
            /// Works synchronously and returns an already completed task, so the outline is stored
            /// by the time the call returns inside the loop.
            /// </summary>
            private Task GenerateRoadPolygon(RoadData road)
            {
                Paths64 path = new Paths64();
                path.Add(road.Positions.ToVectors2XZ().ToPath64());
                var inflatePaths = Clipper.InflatePaths(path, GetRoadThickness(road) * 0.5f * 10000 * 100, JoinType.Square, EndType.Square);
                _roadsPolygons.TryAdd(road, inflatePaths);
                return Task.CompletedTask;
            }


            /// <summary>
            /// Total width is the lane count times the lane thickness, with each direction counted
            /// as at least one lane. Example: ForwardLanes 0, BackwardLanes 2 and
            /// DefaultLaneThickness 3 give (1 + 2) * 3 = 9, and callers inflate by half of that,
            /// 4.5 on each side.
            /// </summary>
            public float GetRoadThickness(RoadData roadData)
            {
                long forward = Mathf.Max(1, roadData.ForwardLanes);
                long backward = Mathf.Max(1, roadData.BackwardLanes);
                float lanes = forward + backward;
                return roadData.DefaultLaneThickness * lanes;
            }
        }
    }
}
