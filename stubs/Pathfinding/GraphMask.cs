// Stand-in for A* Pathfinding's GraphMask: a bit mask of graph indices.
namespace Pathfinding
{
    public readonly struct GraphMask
    {
        public readonly int value;

        public GraphMask(int value)
        {
            this.value = value;
        }

        public static GraphMask everything => new GraphMask(-1);

        public static GraphMask FromGraph(NavGraph graph)
        {
            return new GraphMask(1 << (int)graph.graphIndex);
        }

        public bool Contains(int graphIndex)
        {
            return ((value >> graphIndex) & 1) != 0;
        }
    }
}
