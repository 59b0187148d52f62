/*
 * Turns the roads from the injected roads data generator into a road graph, adding one road at a
 * time and checking for cancellation before each. The graph is registered with the active
 * pathfinder, where nearest-road lookups that search its graphs find it.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Navigation;
using MapOperator.Runtime.Utils.Attributes;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// Builds the road graph from the roads and adds it to the active pathfinder, where road
    /// queries find it.
    /// </summary>
    public class RoadsGraphGenerator : Generator
    {
        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;

        public RoadGraph Graph { get; private set; }

        protected override bool RunOnMainThread => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            // Without an active pathfinder the graph stays standalone, so those lookups miss it.
            Graph = AstarPath.active != null ? (RoadGraph)AstarPath.active.data.AddGraph(typeof(RoadGraph)) : new RoadGraph();
            var roads = _roadsDataGenerator.GetResult();
            for (int i = 0; i < roads.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                Graph.AddRoad(roads[i]);
                // Progress is i/count before the add, so four roads report 0, 0.25, 0.5 and 0.75.
                Progress = (float)i / roads.Count;
            }

            return Task.CompletedTask;
        }
    }
}
