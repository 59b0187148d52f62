/*
 * Holds a 9×9 grid of path nodes around the map and answers two kinds of query over it. Load
 * builds the grid and applies a walkability table. FindPath runs A* with eight-way moves between
 * two world positions. Bfs collects the tiles reachable within a step limit through four-way
 * neighbours that pass a caller's test. Tile coordinates map to grid indices by offsetting from
 * ExpeditionGrid.CenterTile, with Y flipped so the largest Ty is row 0. Nodes keep their A* state
 * between calls, so FindPath resets every node before each search.
 */
using System;
using System.Collections.Generic;
using MapEssentials;
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;
using Zenject;

namespace Expedition.Pathfinding
{
    public class ExpeditionTilePathfinding : MonoBehaviourSingleton<ExpeditionTilePathfinding>
    {
        /// <summary>
        /// Costs are scaled by 10 so a diagonal step, about √2, stays an integer: 14.
        /// </summary>
        private const int MoveStraightCost = 10;
        private const int MoveDiagonalCost = 14;

        private Grid<ExpeditionTilePathNode> _grid;
        private List<ExpeditionTilePathNode> _openList;
        private List<ExpeditionTilePathNode> _closedList;

        public void Load(IReadOnlyDictionary<GoogleGeoTileCoordinate, bool> tiles)
        {
            // A fresh grid is built on every call, which discards walkability set by an earlier
            // Load; with a null table every tile stays walkable.
            _grid = ExpeditionTilesGenerator.Generate(Map.Coordinate, 9,
                9, ExpeditionGrid.MapSize);
            if (tiles == null)
                return;

            foreach (var kvp in tiles)
            {
                // Zone tiles keep their default walkability whatever the table says.
                if (ExpeditionGrid.IsInZone(kvp.Key))
                    continue;

                var tile = GetTile(kvp.Key);

                if (tile != null)
                {
                    tile.IsWalkable = kvp.Value;
                }
                else
                {
                    // Entries outside the 9×9 grid are logged and otherwise ignored.
                    Debug.LogError("no tile " + kvp.Key);
                }
            }
        }

        public List<ExpeditionTilePathNode> FindPath(Vector3 startWorldPosition, Vector3 endWorldPosition)
        {
            var startTile = GetTile(startWorldPosition);
            var endTile = GetTile(endWorldPosition);

            // Either position off the grid gives null, the same result as finding no path.
            if (startTile == null || endTile == null)
                return null;

            return FindPath(startTile.X, startTile.Y, endTile.X, endTile.Y);
        }

        private List<ExpeditionTilePathNode> FindPath(int startX, int startY, int endX, int endY)
        {
            var startNode = _grid.GetGridObject(startX, startY);
            var endNode = _grid.GetGridObject(endX, endY);

            if (startNode == null || endNode == null)
                return null;

            _openList = new List<ExpeditionTilePathNode> {startNode};
            _closedList = new List<ExpeditionTilePathNode>();

            // Resets every node so that costs and back-links from a previous search can't leak in;
            // 99999999 marks a node as not reached yet.
            for (var x = 0; x < _grid.GetWidth(); x++)
            {
                for (var y = 0; y < _grid.GetHeight(); y++)
                {
                    var pathNode = _grid.GetGridObject(x, y);
                    pathNode.GCost = 99999999;
                    pathNode.CalculateFCost();
                    pathNode.CameFromNode = null;
                }
            }

            startNode.GCost = 0;
            startNode.HCost = CalculateDistanceCost(startNode, endNode);
            startNode.CalculateFCost();

            while (_openList.Count > 0)
            {
                // Linear scan of the open list; among nodes with equal FCost, the earliest added
                // one wins.
                var currentNode = GetLowestFCostNode(_openList);

                // Returns as soon as the end node is the cheapest open node; when start equals
                // end, the result is a one-node path.
                if (currentNode == endNode)
                {
                    return CalculatePath(endNode);
                }

                _openList.Remove(currentNode);
                _closedList.Add(currentNode);

                foreach (var neighbourNode in GetNeighbourList(currentNode))
                {
                    if (_closedList.Contains(neighbourNode))
                        continue;

                    // Blocked neighbours go straight to the closed list so later nodes skip them
                    // without another check. A blocked end node is never reached, so the search
                    // empties the open list and returns null.
                    if (!neighbourNode.IsWalkable)
                    {
                        _closedList.Add(neighbourNode);
                        continue;
                    }

                    var tentativeGCost = currentNode.GCost + CalculateDistanceCost(currentNode, neighbourNode);

                    // Only a strictly cheaper route replaces the back-link, so among equal-cost
                    // routes the first one found is kept.
                    if (tentativeGCost < neighbourNode.GCost)
                    {
                        neighbourNode.CameFromNode = currentNode;
                        neighbourNode.GCost = tentativeGCost;
                        neighbourNode.HCost = CalculateDistanceCost(neighbourNode, endNode);
                        neighbourNode.CalculateFCost();

                        if (!_openList.Contains(neighbourNode))
                        {
                            _openList.Add(neighbourNode);
                        }
                    }
                }
            }

            // Out of Nodes on the openList
            return null;
        }

        private List<ExpeditionTilePathNode> GetNeighbourList(ExpeditionTilePathNode currentNode)
        {
            var neighbourList = new List<ExpeditionTilePathNode>();

            // Eight-way neighbours: diagonals are added only inside the left and right branches,
            // so every index stays within bounds.
            if (currentNode.X - 1 >= 0) // Left
            {
                neighbourList.Add(GetNode(currentNode.X - 1, currentNode.Y));

                if (currentNode.Y - 1 >= 0) // Left Down
                    neighbourList.Add(GetNode(currentNode.X - 1, currentNode.Y - 1));
                if (currentNode.Y + 1 < _grid.GetHeight()) // Left Up
                    neighbourList.Add(GetNode(currentNode.X - 1, currentNode.Y + 1));
            }

            if (currentNode.X + 1 < _grid.GetWidth()) // Right
            {
                neighbourList.Add(GetNode(currentNode.X + 1, currentNode.Y));

                if (currentNode.Y - 1 >= 0) // Right Down
                    neighbourList.Add(GetNode(currentNode.X + 1, currentNode.Y - 1));
                if (currentNode.Y + 1 < _grid.GetHeight()) // Right Up
                    neighbourList.Add(GetNode(currentNode.X + 1, currentNode.Y + 1));
            }

            if (currentNode.Y - 1 >= 0) neighbourList.Add(GetNode(currentNode.X, currentNode.Y - 1)); // Down
            if (currentNode.Y + 1 < _grid.GetHeight()) neighbourList.Add(GetNode(currentNode.X, currentNode.Y + 1)); // Up

            return neighbourList;
        }

        private ExpeditionTilePathNode GetNode(int x, int y)
        {
            return _grid.GetGridObject(x, y);
        }

        private List<ExpeditionTilePathNode> CalculatePath(ExpeditionTilePathNode endNode)
        {
            // Follows back-links from the end to the start, whose link is null after the reset,
            // then reverses the list so it runs from start to end.
            List<ExpeditionTilePathNode> path = new List<ExpeditionTilePathNode>();
            path.Add(endNode);
            var currentNode = endNode;

            while (currentNode.CameFromNode != null)
            {
                path.Add(currentNode.CameFromNode);
                currentNode = currentNode.CameFromNode;
            }

            path.Reverse();
            return path;
        }

        /// <summary>
        /// Octile distance: diagonal steps cover the shorter axis and straight steps the rest; for
        /// dx = 3 and dy = 1 that is 14·1 + 10·2 = 34.
        /// </summary>
        private int CalculateDistanceCost(ExpeditionTilePathNode a, ExpeditionTilePathNode b)
        {
            int xDistance = Mathf.Abs(a.X - b.X);
            int yDistance = Mathf.Abs(a.Y - b.Y);

            var remaining = Mathf.Abs(xDistance - yDistance);
            return MoveDiagonalCost * Mathf.Min(xDistance, yDistance) + MoveStraightCost * remaining;
        }

        private ExpeditionTilePathNode GetLowestFCostNode(List<ExpeditionTilePathNode> pathNodeList)
        {
            var lowestFCostNode = pathNodeList[0];
            for (var i = 1; i < pathNodeList.Count; i++)
            {
                if (pathNodeList[i].FCost < lowestFCostNode.FCost)
                {
                    lowestFCostNode = pathNodeList[i];
                }
            }

            return lowestFCostNode;
        }

        public ExpeditionTilePathNode GetTile(Vector3 worldPos)
        {
            // Positions off the grid map to out-of-range indices, and Grid returns null for those.
            var coords = TileCoordsToPathCoords(ExpeditionGrid.WorldPosToTileCoordinate(worldPos));
            return _grid.GetGridObject(coords.x, coords.y);
        }

        public ExpeditionTilePathNode GetTile(GoogleGeoTileCoordinate coordinate)
        {
            var coords = TileCoordsToPathCoords(coordinate);
            return _grid.GetGridObject(coords.x, coords.y);
        }

        private static Vector2Int TileCoordsToPathCoords(GoogleGeoTileCoordinate coord)
        {
            // The width and height of 9 must match the sizes Load passes to the generator.
            var x = TxToPathfindingCoords(coord.Tx, ExpeditionGrid.CenterTile, 9);
            var y = TyToPathfindingCoords(coord.Ty, ExpeditionGrid.CenterTile, 9);
            return new Vector2Int(x, y);
        }

        private static int TxToPathfindingCoords(int tx, GoogleGeoTileCoordinate center, int width)
        {
            // With width 9, the centre tile gives index 4 and tx = center.Tx + 4 gives 8.
            return tx - center.Tx + width / 2;
        }

        private static int TyToPathfindingCoords(int ty, GoogleGeoTileCoordinate center, int height)
        {
            // Flipped: ty = center.Ty + 4 gives 9 − 8 − 1 = 0 and center.Ty − 4 gives 8. This
            // inverts the generator's ty = center.Ty + 4 − y when both use the same centre.
            return height - (ty - center.Ty + height / 2) - 1;
        }

        /// <summary>
        /// The result is cleared and refilled in visiting order, root first; the condition filters
        /// neighbours only, never the root.
        /// </summary>
        public void Bfs(GoogleGeoTileCoordinate from, int maxDepth, List<ExpeditionTilePathNode> result,
            Func<ExpeditionTilePathNode, bool> condition)
        {
            var root = GetTile(from);
            if (root == null)
                return;

            var queue = ListPool<ExpeditionTilePathNode>.Instance.Spawn();
            var visitedDepth = DictionaryPool<ExpeditionTilePathNode, int>.Instance.Spawn();
            var neighbours = ListPool<ExpeditionTilePathNode>.Instance.Spawn();

            result.Clear();

            // The root gets depth 0. With maxDepth 0 the first dequeue breaks and the result holds
            // only the root; with maxDepth 1 it adds up to four neighbours that pass the test.
            var depth = -1;
            visitedDepth.Add(root, depth + 1);
            result.Add(root);

            queue.Add(root);

            while (queue.Count > 0)
            {
                var node = queue[0];
                queue.RemoveAt(0);

                depth = visitedDepth[node];
                // Nodes leave the FIFO queue in non-decreasing depth, so once one reaches maxDepth
                // every remaining node has too, and the loop can stop.
                if (depth >= maxDepth)
                    break;

                GetNeighbours(node, neighbours, condition);

                foreach (var neighbour in neighbours)
                {
                    // A node is marked when it is first queued, so it enters the result once, at
                    // its shortest step count.
                    if (visitedDepth.ContainsKey(neighbour))
                        continue;

                    visitedDepth.Add(neighbour, depth + 1);
                    result.Add(neighbour);
                    queue.Add(neighbour);
                }
            }

            // The working collections go back to their pools; result belongs to the caller and is
            // not pooled here.
            ListPool<ExpeditionTilePathNode>.Instance.Despawn(queue);
            DictionaryPool<ExpeditionTilePathNode, int>.Instance.Despawn(visitedDepth);
            ListPool<ExpeditionTilePathNode>.Instance.Despawn(neighbours);
        }

        private void GetNeighbours(ExpeditionTilePathNode expeditionTilePathNodeListItem,
            List<ExpeditionTilePathNode> neighbours,
            Func<ExpeditionTilePathNode, bool> condition)
        {
            neighbours.Clear();
            
            Add(expeditionTilePathNodeListItem.X - 1, expeditionTilePathNodeListItem.Y,
                neighbours, condition);
            Add(expeditionTilePathNodeListItem.X + 1, expeditionTilePathNodeListItem.Y,
                neighbours, condition);
            Add(expeditionTilePathNodeListItem.X, expeditionTilePathNodeListItem.Y - 1,
                neighbours, condition);
            Add(expeditionTilePathNodeListItem.X, expeditionTilePathNodeListItem.Y + 1,
                neighbours, condition);
        }

        private void Add(int x, int y, ICollection<ExpeditionTilePathNode> neighbours,
            Func<ExpeditionTilePathNode, bool> condition)
        {
            var node = GetNode(x, y);

            // GetNode returns null outside the grid, so cells on the edge simply get fewer
            // neighbours.
            if (node == null)
                return;

            if (condition.Invoke(node))
                neighbours.Add(node);
        }
    }
}
