// Stand-in for A* Pathfinding's AstarData: the pathfinder's graphs (a recast graph for the navmesh, and those added at run time).
using System;
using System.Linq;
using System.Text;
using Pathfinding.Serialization;

namespace Pathfinding
{
    public class AstarData
    {
        public NavGraph[] graphs;
        public RecastGraph recastGraph;

        public AstarData()
        {
            recastGraph = new RecastGraph();
            graphs = new NavGraph[] { recastGraph };
        }

        public NavGraph AddGraph(Type type)
        {
            var graph = (NavGraph)Activator.CreateInstance(type);
            graph.graphIndex = (uint)graphs.Length;
            graphs = graphs.Append(graph).ToArray();
            return graph;
        }

        // Writes the graph list; no node data exists to write.
        public byte[] SerializeGraphs(SerializeSettings settings)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", graphs.Select(g => g.GetType().Name)));
        }
    }
}
