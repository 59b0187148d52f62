// Stand-in for A* Pathfinding's GraphHitInfo: where a linecast hit an obstacle.
using UnityEngine;

namespace Pathfinding
{
    public struct GraphHitInfo
    {
        public Vector3 point;
    }
}
