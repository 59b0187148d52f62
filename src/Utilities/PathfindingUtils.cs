/*
 * Wraps A* Pathfinding queries for the scene: nearest-node lookups on the recast graph, lookups on
 * the last RoadGraph, node tag checks, and region rebuilds. Lookups that go through GetNearest
 * return an NNInfo with a null node and the query position when SafeAstarPath yields no AstarPath,
 * so callers get no exception there. Road lookups read AstarPath.active directly instead. The
 * NNConstraint fields are shared static instances, and GetNearestOnWater and ClampToNavigation
 * change fields on the constraints they use.
 */
using System;
using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Navigation;
using Navigation;
using Pathfinding;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Utilities
{
    public static class PathfindingUtils
    {
        public const int WallTag = 4;

        public const int WaterTag = 2;
        public const int RoadTag = 29;
        public const int GateTag = 30;
        public const int PointRoadTag = 31;
        public const int GroundTag = 0;
        
        /// <summary>
        /// Accepts walkable nodes on every graph, at any distance from the query point.
        /// </summary>
        private static readonly NNConstraint DefaultConstraint = new NNConstraint
        {
            constrainDistance = false,
            constrainWalkability = true,
            graphMask = GraphMask.everything
        };

        /// <summary>
        /// Same as DefaultConstraint, but also limited by the maximum nearest-node distance that A*
        /// applies when constrainDistance is set.
        /// </summary>
        private static readonly NNConstraint DefaultConstraintWithDistance = new NNConstraint
        {
            constrainDistance = true,
            constrainWalkability = true,
            graphMask = GraphMask.everything
        };

        /// <summary>
        /// GetNearestOnWater sets the tag fields on this single instance each time it is called.
        /// </summary>
        private static readonly NNConstraint WaterConstraint = NNConstraint.None;

        /// <summary>
        /// Rebuilds the recast graph inside the given bounds; it does nothing when no AstarPath is
        /// available or the recast graph has no nodes yet.
        /// </summary>
        public static void UpdateGraph(Bounds bounds)
        {
            if (SafeAstarPath.TryGet(out AstarPath astarPath) == false) return;

            if (astarPath.data.recastGraph.CountNodes() <= 0) return;

            // Bounds.Expand grows the total size, so a tile width of 32 adds 16 on each side and
            // reaches into the neighbouring tiles.
            bounds.Expand(astarPath.data.recastGraph.TileWorldSizeX);

            GraphUpdateObject guo = new GraphUpdateObject(bounds);
            // Restricts the update to the recast graph, so the other graphs are left as they are.
            guo.nnConstraint.graphMask = GraphMask.FromGraph(astarPath.data.recastGraph);
            // The update is queued with a 0.1 second delay rather than run at once.
            astarPath.UpdateGraphs(guo, 0.1f);
        }

        /// <summary>
        /// Returns true as soon as any cached point's nearest node has the water tag, and false for
        /// an empty cache.
        /// </summary>
        public static bool IsAnyWaterNode(NodesCache nodesCache)
        {
            foreach (NNInfo navNode in nodesCache.NodesInfo)
            {
                if (IsWaterNode(navNode.node))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null node, as a NodesCache holds where no node is found, is neither water nor road.
        /// </summary>
        public static bool IsWaterNode(this GraphNode graphNode)
        {
            return graphNode != null && graphNode.Tag == WaterTag;
        }

        /// <summary>
        /// Both RoadTag and PointRoadTag count as road; a null node does not.
        /// </summary>
        public static bool IsRoadNode(this GraphNode graphNode)
        {
            return graphNode != null && (graphNode.Tag == RoadTag || graphNode.Tag == PointRoadTag);
        }

        /// <summary>
        /// Turns off the distance limit for this lookup so a far node is still found, then puts
        /// back the caller's setting. If no node is found, the position is returned unchanged.
        /// </summary>
        public static Vector3 ClampToNavigation(this Vector3 position, NNConstraint constraint)
        {
            bool temp = constraint.constrainDistance;
            constraint.constrainDistance = false;
            GraphNode node = GetNearest(position, constraint).node;
            constraint.constrainDistance = temp;
            return node?.ClosestPointOnNode(position) ?? position;
        }

        /// <summary>
        /// Uses DefaultConstraint, so the nearest walkable recast node is used however far away it
        /// is.
        /// </summary>
        public static Vector3 ClampToNavigation(this Vector3 position)
        {
            return GetNearest(position).node?.ClosestPointOnNode(position) ?? position;
        }

        /// <summary>
        /// Queries the last RoadGraph in the graph list; GetRoadGraph throws ArgumentException when
        /// there is none.
        /// </summary>
        public static NNInfo GetNearestRoadNode(Vector3 position)
        {
            return GetRoadGraph().GetNearest(position, DefaultConstraint);
            
        }

        private static RoadGraph GetRoadGraph()
        {
            // Начинаем с последнего индекса массива
            for (int i = AstarPath.active.data.graphs.Length - 1; i >= 0; i--)
            {
                RoadGraph roadGraph = AstarPath.active.data.graphs[i] as RoadGraph;
                if (roadGraph != null)
                {
                    return roadGraph;
                }
            }
            
            throw new ArgumentException("Road Graph don't exits");
        } 
        
        public static Vector3 GetNearestRoadNodePosition(Vector3 position)
        {
            return GetNearestRoadNode(position).position;
        }

        /// <summary>
        /// Returns the name tag of the first road connection that has one, taken from the NavNode
        /// that GetNearestNavNodeOnRoads finds. Returns an empty string when there is no such node
        /// or no connection has a name.
        /// </summary>
        public static string GetNearestRoadName(Vector3 position)
        {
            string roadName = "";
            NavNode node = GetNearestNavNodeOnRoads(position);
            if (node != null)
                foreach (RoadData roadData in node.RoadConnections)
                {
                    if (roadData.Tags.ContainsKey("name"))
                    {
                        roadName += roadData.Tags["name"];
                        // Stops after the first name so that the names of several roads are not
                        // joined together.
                        break;
                    }
                }

            return roadName;
        }

        /// <summary>
        /// Walks from the nearest road node along its connections until it reaches a NavNode,
        /// always taking the first neighbour not yet checked. Returns null when it reaches a node
        /// with no unchecked neighbours.
        /// </summary>
        private static NavNode GetNearestNavNodeOnRoads(Vector3 position)
        {
            GraphNode graphNode = GetNearestRoadNode(position).node;
            if (graphNode == null)
            {
                Debug.Log("Finding nearest graph node on roads failed!");
                return null;
            }

            List<GraphNode> checkedNodes = new();
            List<GraphNode> neighbours = new();
            NavNode resultNode = null;
            while (resultNode == null)
            {
                if (graphNode is NavNode navNode)
                {
                    resultNode = navNode;
                }
                else
                {
                    // Visited nodes are never chosen again, so each step moves to a new node and
                    // the walk ends within as many steps as there are reachable nodes.
                    checkedNodes.Add(graphNode);
                    neighbours.Clear();
                    graphNode.GetConnections(neighbour =>
                    {
                        if (checkedNodes.Contains(neighbour) == false) neighbours.Add(neighbour);
                    }, 32);

                    if (neighbours.Count > 0)
                    {
                        graphNode = neighbours[0];
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return resultNode;
        }

        /// <summary>
        /// Without an AstarPath the result has a null node and the query position, which
        /// ClampToNavigation turns into returning its input.
        /// </summary>
        public static NNInfo GetNearest(Vector3 position)
        {
            return SafeAstarPath.TryGet(out AstarPath astarPath) ? astarPath.data.recastGraph.GetNearest(position, DefaultConstraint) : new NNInfo(null, position, 0f);
        }

        public static NNInfo GetNearest(Vector3 position, NNConstraint constraint)
        {
            return SafeAstarPath.TryGet(out AstarPath astarPath)
                ? astarPath.data.recastGraph.GetNearest(position, constraint)
                : new NNInfo(null, position, 0f);
        }

        /// <summary>
        /// NNConstraint.tags is a bitmask, so the value 4 set from WallTag keeps only nodes whose
        /// tag is 2, the water tag.
        /// </summary>
        public static NNInfo GetNearestOnWater(Vector3 position)
        {
            WaterConstraint.constrainTags = true;
            WaterConstraint.tags = WallTag;
            return GetNearest(position, WaterConstraint);
        }

        /// <summary>
        /// Looks up the nearest recast node for each point once, in point order, and stores the
        /// results in a pooled list. Dispose returns that list to ListPool, after which NodesInfo
        /// must not be used.
        /// </summary>
        public class NodesCache : IDisposable
        {
            public List<NNInfo> NodesInfo;

            public NodesCache(params Vector3[] points)
            {
                Initialize(points);
            }

            public NodesCache(IList<Vector3> points)
            {
                Initialize(points);
            }

            void Initialize(IEnumerable<Vector3> points)
            {
                NodesInfo = ListPool<NNInfo>.Instance.Spawn();

                foreach (Vector3 point in points)
                {
                    NodesInfo.Add(GetNearest(point));
                }
            }

            public void Dispose()
            {
                ListPool<NNInfo>.Instance.Despawn(NodesInfo);
            }
        }
    }
}
