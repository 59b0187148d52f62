// Stand-in for A* Pathfinding's GraphHitInfo: where a linecast hit an obstacle.
namespace Pathfinding
{
    public struct GraphHitInfo
    {
    }
}
