// Stand-in for A* Pathfinding's IWorkItemContext: what a work item may ask of the pathfinder while it runs.
namespace Pathfinding
{
    public interface IWorkItemContext
    {
        void EnsureValidFloodFill();
    }
}
