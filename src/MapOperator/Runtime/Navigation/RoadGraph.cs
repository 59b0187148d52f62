/*
 * Builds a pathfinding graph from road polylines. AddRoad walks each road's points in order, and
 * GetOrAddNode either reuses an existing node closer than MergeDistance or creates a new one.
 * Consecutive distinct nodes are then linked both ways. Nodes are bucketed in a grid of
 * MergeDistance-sized cells on x and z, so a lookup only checks nearby nodes. Roads that pass
 * through the same point therefore share a node and become connected.
 */
using System;
using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData;
using Pathfinding;
using UnityEngine;

namespace MapOperator.Runtime.Navigation
{
    /// <summary>
    /// The road network as a pathfinding graph: one node per distinct road point (points closer
    /// than MergeDistance are one node), linked along each road.
    /// </summary>
    public class RoadGraph : NavGraph
    {
        public const float MergeDistance = 0.5f;

        private readonly List<NavNode> _nodes = new List<NavNode>();
        /// <summary>
        /// Maps a grid cell (floor(x/0.5), floor(z/0.5)) to the nodes created in it. A node stays
        /// in the cell of the position it was created at.
        /// </summary>
        private readonly Dictionary<Vector2Int, List<NavNode>> _cells = new Dictionary<Vector2Int, List<NavNode>>();

        public IReadOnlyList<NavNode> Nodes => _nodes;

        public override void GetNodes(Action<GraphNode> action)
        {
            foreach (var node in _nodes)
            {
                action(node);
            }
        }

        public void AddRoad(RoadData road)
        {
            NavNode previous = null;
            foreach (var position in road.Positions)
            {
                var node = GetOrAddNode(position);
                // A road passing the same node twice is listed on it only once.
                if (!node.RoadConnections.Contains(road))
                {
                    node.RoadConnections.Add(road);
                }

                // Skips a self-link when two following points merge into one node, and a duplicate
                // link when a segment is added again. Links here are always added to both ends, so
                // checking one side suffices.
                if (previous != null && previous != node && !previous.Connections.Contains(node))
                {
                    previous.Connections.Add(node);
                    node.Connections.Add(previous);
                }

                previous = node;
            }
        }

        private NavNode GetOrAddNode(Vector3 position)
        {
            // Example: a point at x 1.2, z -0.3 falls in cell (2, -1). The y value is ignored for
            // the cell but still counts in the distance below.
            var cell = new Vector2Int(Mathf.FloorToInt(position.x / MergeDistance), Mathf.FloorToInt(position.z / MergeDistance));
            // The 3x3 block around the cell is enough, because any node closer than 0.5 lies at
            // most one cell away on each axis.
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (_cells.TryGetValue(new Vector2Int(cell.x + dx, cell.y + dy), out var candidates))
                    {
                        foreach (var candidate in candidates)
                        {
                            // The first match in search order is returned, which is not
                            // necessarily the nearest node.
                            if (Vector3.Distance(candidate.Position, position) < MergeDistance)
                            {
                                return candidate;
                            }
                        }
                    }
                }
            }

            var node = new NavNode(position) { Graph = this };
            _nodes.Add(node);
            if (!_cells.TryGetValue(cell, out var list))
            {
                _cells[cell] = list = new List<NavNode>();
            }

            list.Add(node);
            return node;
        }
    }
}
