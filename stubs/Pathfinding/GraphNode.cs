// Stand-in for A* Pathfinding's GraphNode: a node of a navigation graph holding its position, tag, area and walkability.
using System;
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphNode
    {
        public Int3 position;

        public bool Walkable { get; set; } = true;

        public uint Tag { get; set; }

        public uint Area { get; set; }

        public uint Penalty { get; set; }

        public NavGraph Graph { get; set; }

        public virtual void GetConnections(Action<GraphNode> action, int connectionFilter)
        {
        }

        public virtual Vector3 RandomPointOnSurface()
        {
            return position;
        }

        public virtual Vector3 ClosestPointOnNode(Vector3 p)
        {
            return position;
        }
    }
}
