// Stand-in for A* Pathfinding's PathLog: how much the pathfinder logs about paths.
namespace Pathfinding
{
    public enum PathLog
    {
        None,
        Normal,
        Heavy,
        InGame,
        OnlyErrors
    }
}
