// Stand-in for A* Pathfinding's RecastGraph: the navmesh graph; no navmesh is built here, so it holds no nodes and no tiles.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class RecastGraph : NavGraph, IRaycastableGraph
    {
        public float cellSize = 0.5f;
        public int editorTileSize = 128;

        public event Action<NavmeshTile[]> OnRecalculatedTiles;

        public float TileWorldSizeX => editorTileSize * cellSize;

        public override void GetNodes(Action<GraphNode> action)
        {
        }

        public bool Linecast(Vector3 start, Vector3 end, out GraphHitInfo hit, List<GraphNode> trace, Func<GraphNode, bool> filter)
        {
            hit = default;
            return false;
        }
    }
}
