// Stand-in for A* Pathfinding's IRaycastableGraph: a graph that can test a straight line across it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public interface IRaycastableGraph
    {
        bool Linecast(Vector3 start, Vector3 end, out GraphHitInfo hit, List<GraphNode> trace, Func<GraphNode, bool> filter);
    }
}
