// Stand-in for A* Pathfinding's ITraversalProvider: custom costs for moving through nodes.
namespace Pathfinding
{
    public interface ITraversalProvider
    {
    }
}
