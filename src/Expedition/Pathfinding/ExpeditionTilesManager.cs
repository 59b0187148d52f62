/*
 * Forwards world-space path requests to its tile pathfinding instance and returns the resulting
 * list of tile path nodes.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using UnityEngine;

namespace Expedition.Pathfinding
{
    public class ExpeditionTilesManager : MonoBehaviour
    {
        private ExpeditionTilePathfinding _pathfinding;

        public List<ExpeditionTilePathNode> FindPath(Vector3 startWorldPos, Vector3 targetWorldPos)
        {
            return _pathfinding.FindPath(startWorldPos, targetWorldPos);
        }
    }
}
