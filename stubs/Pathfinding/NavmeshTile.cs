// Stand-in for A* Pathfinding's NavmeshTile: one tile of a navmesh graph with its bounding tree.
namespace Pathfinding
{
    public class NavmeshTile
    {
        public BBTree bbTree = new BBTree();
    }
}
