/*
 * Joins disconnected regions of the A* recast graph with two-point off-mesh links, or rebuilds
 * such links from saved map data. In generation mode ConnectAreas groups nodes by area and links
 * each smaller region to its nearest outside point. It then reruns itself after a flood fill until
 * the area count stops changing or the pass cap is hit. SaveLinks then keeps only links that touch
 * a Building collider, places tunnel prefabs at the wall hits and stores each link as a tagged
 * OsmWay. Otherwise LoadLinks reads those ways back and parents each link to the owning building,
 * found through the static BuildingsController, which must be set before loading and is cleared
 * after every run.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Controllers;
using Gameplay.Buildings;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using MapEssentials.MapObjects.Modifiers;
using Pathfinding;
using UnityEngine;
using Utilities.Extensions;
using Object = UnityEngine.Object;

namespace MapEssentials.Generators
{
    public class NavAreaLinksGenerator : Generator
    {
        /// <summary>
        /// Recast nodes grouped by their connected-area id; Action refills it on each ConnectAreas
        /// pass.
        /// </summary>
        private readonly Dictionary<uint, List<GraphNode>> _graphNodes = new Dictionary<uint, List<GraphNode>>();
        /// <summary>
        /// Links made by ConnectAreas; SaveLinks removes entries that have no building near them.
        /// </summary>
        private readonly List<NodeLink2> _links = new List<NodeLink2>();
        /// <summary>
        /// Restricts every physics query here to the "Building" layer.
        /// </summary>
        private readonly LayerMask _mask = LayerMask.GetMask("Building");
        /// <summary>
        /// One slot is enough because the sphere test only needs the first building found.
        /// </summary>
        private readonly Collider[] _resultBuffer = new Collider[1];

        private const string NodeLinkTag = "nodeLink";
        public static BuildingsController BuildingsController;

        [GeneratorInject(false)] private MapOperator.Runtime.Configs.MapConfig _mapConfig;
        [GeneratorInject(false)] private MapData _mapData;
        [GeneratorInject(false)] private NavigationGenerator _navigationGenerator;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject(false)] private BuildingStyle _buildingStyle;
        /// <summary>
        /// Counts ConnectAreas passes for the recursion cap.
        /// </summary>
        private int _repeatNumber;

        protected override bool RunOnMainThread => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            if (!_mapConfig.GenerationMode)
                LoadLinks();
            else
            {
                // Order matters: SaveLinks reads the links that ConnectAreas has just added to
                // _links.
                ConnectAreas();
                SaveLinks();
            }

            // Cleared here, so LoadLinks on a later run needs it assigned again first.
            BuildingsController = null;
            return Task.CompletedTask;
        }

        private void LoadLinks()
        {
            foreach (var osmWay in _mapData.Ways)
            {
                if(osmWay.Tags.ContainsKey(NodeLinkTag))
                    LoadLink(osmWay);
            }
        }

        private void LoadLink(OsmWay osmWay)
        {
            // Ways with no parseable building_owner id, or with an id missing from BuildingsToId,
            // are skipped without creating a link.
            if(!osmWay.Tags.TryGetValue("building_owner", long.TryParse, out var ownerId)) return;
            if(!BuildingsController.BuildingsToId.TryGetValue(ownerId, out var buildingController)) return;
            
            // Only the first two points of the first polygon are read, matching the two points
            // that NodeLinkAsOsmWay writes.
            var posA = _positionMapper.ToUnitySpace(osmWay.Geometry[0].Polygon.Points[0]);
            var posB = _positionMapper.ToUnitySpace(osmWay.Geometry[0].Polygon.Points[1]);

            var nodeLink = CreateNodeLink(posA, posB);
            InstantiateTunnelsPrefabs(posA, posB, buildingController);
            // Parenting keeps the link attached to the building's transform.
            nodeLink.transform.SetParent(buildingController.transform);
        }

        private void SaveLinks()
        {
            // Runs backwards so RemoveAt(i) does not shift entries still to be visited.
            for (var i = _links.Count - 1; i >= 0; i--)
            {
                Collider collider;
                var link = _links[i];
                var posA = link.StartTransform.position;
                var posB = link.EndTransform.position;

                // Casting from B toward A finds the building surface between the ends; the start
                // transform is then parented to that building.
                if (Physics.Linecast(posB, posA, out var hit, _mask))
                {
                    collider = hit.collider;
                    link.StartTransform.SetParent(hit.transform);
                }
                else if (Physics.OverlapSphereNonAlloc(posB, 0.5f, _resultBuffer, _mask) > 0)
                {
                    // Fallback when no building lies on the segment: any building collider within
                    // 0.5 units of B is used instead.
                    collider = _resultBuffer[0];
                    link.StartTransform.SetParent(collider.transform);
                }
                else
                {
                    // Links with no building on or near them are dropped and their GameObject
                    // destroyed.
                    _links.RemoveAt(i);
                    Object.Destroy(link.gameObject);
                    continue;
                }

                var building = collider.GetComponent<Building>();
                InstantiateTunnelsPrefabs(posA, posB, building);
                // Each kept link is written to map data so LoadLinks can rebuild it when not in
                // generation mode.
                _mapData.Add(NodeLinkAsOsmWay(posA, posB, building));
            }
        }

        /// <summary>
        /// Converts the link ends back to geo meter coordinates and tags the way with the owning
        /// building's ID. LoadLink later reads that ID back with long.TryParse.
        /// </summary>
        private OsmWay NodeLinkAsOsmWay(Vector3 a, Vector3 b, Building building)
        {
            var osmWay = new OsmWay
            {
                Tags = new Dictionary<string, string>
                {
                    {NodeLinkTag, "yes"},
                    {"building_owner", $"{building.ID}"}
                },
                Geometry = new OsmPolygon[1]
            };

            osmWay.Geometry[0] = new OsmPolygon
            {
                Polygon = new OsmGeometry
                {
                    Points = new []
                    {
                        _positionMapper.ToGeoMeterCoordinate(a),
                        _positionMapper.ToGeoMeterCoordinate(b)
                    }
                }
            };

            return osmWay;
        }
        
        private void ConnectAreas()
        {
            // Starts with every check off and limited to the recast graph; the area fields are
            // switched per query below.
            var avoidConstraint = new AvoidAreaConstraint
            {
                constrainDistance = false,
                constrainArea = false,
                constrainTags = false,
                constrainWalkability = false,
                graphMask = GraphMask.FromGraph(AstarPath.active.data.recastGraph)
            };

            _graphNodes.Clear();
            // Action is called for every node, which refills _graphNodes keyed by area.
            AstarPath.active.data.recastGraph.GetNodes(Action);

            //Finished process, all connected
            if (_graphNodes.Count == _previousConnectGraphNodes)
                return;
            
            // Stored so the next pass can stop when the area count is unchanged. Example: 5 areas
            // gets links, flood fill merges them into 1, the next pass sees 1 and continues, and
            // the pass after that sees 1 again and returns.
            _previousConnectGraphNodes = _graphNodes.Count;

            //Each graphNode as Island
            uint? baseArea = null;

            // The area with the most nodes becomes the base; on a tie, the area seen first is
            // kept.
            foreach (var (area, nodes) in _graphNodes)
                if (!baseArea.HasValue || nodes.Count > _graphNodes[baseArea.Value].Count)
                    baseArea = area;

            // Only reached when the graph has no nodes.
            if (baseArea == null)
                return;

            // Removing the base leaves only the islands to connect.
            _graphNodes.Remove(baseArea.Value);

            //Connect baseArea with other island
            var avoidPoints = new List<Segment3>();
            foreach (var (key, nodes) in _graphNodes)
            {
                avoidConstraint.AreaToAvoid = -1;
                avoidConstraint.constrainArea = true;
                avoidConstraint.area = (int)key;
                // A random node of the island is the origin for the nearest-point search.
                var nodeOfIsland = nodes.GetRandom();

                avoidConstraint.constrainArea = false;
                // Avoiding the island's own area makes GetNearest return the closest point in any
                // other area.
                avoidConstraint.AreaToAvoid = (int)nodeOfIsland.Area;

                var nearestGraphPoint =
                    AstarPath.active.GetNearest(nodeOfIsland.position, avoidConstraint);

                // Skips this island when no node outside it exists.
                if (nearestGraphPoint.node == null) continue;
                
                var nearestPos = nearestGraphPoint.position;

                avoidConstraint.AreaToAvoid = -1;
                avoidConstraint.constrainArea = true;
                // This query is limited to the island's area, so it gives the island point nearest
                // to nearestPos; the two points form the link.
                avoidConstraint.area = (int)nodeOfIsland.Area;
                var nearestPosInBaseArea =
                    AstarPath.active.GetNearest(nearestPos, avoidConstraint).position;
                avoidPoints.Add(new Segment3(nearestPosInBaseArea, nearestPos));
            }

            foreach (var segment in avoidPoints)
            {
                // Each segment becomes a NodeLink2 between its island end and its outside end.
                _links.Add(CreateNodeLink(segment.a, segment.b));
            }

            _repeatNumber++;
            
            //Avoid stack
            if (_repeatNumber > 30)
            {
                // _repeatNumber is incremented before this check, so links from a 31st pass are
                // still created but no further pass runs.
                Debug.LogError("NavAreaLinksGenerator failed");
                return;
            }
            
            AstarPath.active.AddWorkItem(context =>
            {
                // Recomputes the area ids so islands joined by the new links share an area;
                // FlushWorkItems finishes this before the recursive call reads Area again.
                context.EnsureValidFloodFill();
            });  
            AstarPath.active.FlushWorkItems();

            ConnectAreas();
        }

        /// <summary>
        /// Builds a "Link A" object with a "Link B" child at the other end, so moving A moves both
        /// ends. Returns the NodeLink2 that AddNodeLink2 adds between them.
        /// </summary>
        private NodeLink2 CreateNodeLink(Vector3 a, Vector3 b)
        {
            var nodeLink = new GameObject("Link A")
            {
                transform =
                {
                    position = a
                }
            };
            var nodeLinkChild = new GameObject("Link B")
            {
                transform =
                {
                    position = b
                }
            };
            nodeLinkChild.transform.SetParent(nodeLink.transform);

            return nodeLink.transform.AddNodeLink2(nodeLinkChild.transform, 100);
        }

        /// <summary>
        /// Callback for GetNodes: it appends the node to its area's list, creating the list on
        /// first sight. It returns true for every node.
        /// </summary>
        private bool Action(GraphNode node)
        {
            if (_graphNodes.TryGetValue(node.Area, out var graphNodes))
            {
                graphNodes.Add(node);
                return true;
            }

            _graphNodes.Add(node.Area, new List<GraphNode> {node});
            return true;
        }

        /// <summary>
        /// The prefab is chosen by the tunnel style for this building. A cast in each direction
        /// places one prefab on each building face the segment crosses, 0.01 units off the surface
        /// along the normal, facing the normal and parented to the object hit.
        /// </summary>
        private void InstantiateTunnelsPrefabs(Vector3 a, Vector3 b, Building building)
        {
            var tunnelPrefab = _buildingStyle.TStyle.GetClosedRandomPrefab(building.RawBuilding);

            //find one end
            if (Physics.Linecast(a, b, out var hit, _mask))
                Object.Instantiate(tunnelPrefab, hit.point + hit.normal * 0.01f,
                    Quaternion.LookRotation(hit.normal), hit.transform);

            //find another end
            if (Physics.Linecast(b, a, out hit, _mask))
                Object.Instantiate(tunnelPrefab, hit.point + hit.normal * 0.01f,
                    Quaternion.LookRotation(hit.normal), hit.transform);
        }

        /// <summary>
        /// Starts at -1 so the first pass never matches a real area count, which is zero or more.
        /// </summary>
        private int _previousConnectGraphNodes = -1;
    }
}
