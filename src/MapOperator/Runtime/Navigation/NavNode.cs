/*
 * A road-graph node for the A* pathfinding library. It keeps its world point both as a Vector3 and
 * in the library's integer Int3 field. Its neighbours are the Connections list, which RoadGraph
 * fills in pairs.
 */
using System;
using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData;
using Pathfinding;
using UnityEngine;

namespace MapOperator.Runtime.Navigation
{
    /// <summary>
    /// A point of the road network with the roads that pass through it.
    /// </summary>
    public class NavNode : GraphNode
    {
        public Vector3 Position { get; }
        public List<RoadData> RoadConnections { get; } = new List<RoadData>();
        public List<NavNode> Connections { get; } = new List<NavNode>();

        public NavNode(Vector3 position)
        {
            Position = position;
            this.position = (Int3)position;
        }

        public override void GetConnections(Action<GraphNode> action, int connectionFilter)
        {
            foreach (var node in Connections)
            {
                action(node);
            }
        }

        /// <summary>
        /// A node is a single point, so both surface queries answer with that same position.
        /// </summary>
        public override Vector3 ClosestPointOnNode(Vector3 p) => Position;

        public override Vector3 RandomPointOnSurface() => Position;
    }
}
