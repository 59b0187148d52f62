// Stand-in for A* Pathfinding's RecastGraph: the navmesh graph; no navmesh is built here, so the whole ground is one walkable node with no tiles.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class RecastGraph : NavGraph, IRaycastableGraph
    {
        public float cellSize = 0.5f;
        public int editorTileSize = 128;

        private readonly GraphNode _ground;

        public RecastGraph()
        {
            _ground = new GroundNode { Graph = this };
        }

        public event Action<NavmeshTile[]> OnRecalculatedTiles;

        public float TileWorldSizeX => editorTileSize * cellSize;

        public override void GetNodes(Action<GraphNode> action)
        {
            action(_ground);
        }

        public bool Linecast(Vector3 start, Vector3 end, out GraphHitInfo hit, List<GraphNode> trace, Func<GraphNode, bool> filter)
        {
            hit = default;
            return false;
        }

        /// <summary>Flat ground under every point: the closest point on it is the point itself.</summary>
        private sealed class GroundNode : GraphNode
        {
            public override Vector3 ClosestPointOnNode(Vector3 p)
            {
                return p;
            }
        }
    }
}
