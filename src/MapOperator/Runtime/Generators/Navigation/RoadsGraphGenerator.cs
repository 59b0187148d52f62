using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// The road network as a graph: one node per distinct road point (points closer than the
    /// merge distance are one node) and an edge between consecutive points of a road.
    /// </summary>
    public class RoadsGraphGenerator : Generator
    {
        public const float MergeDistance = 0.5f;

        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;

        private readonly List<Vector3> _nodes = new List<Vector3>();
        private readonly List<HashSet<int>> _edges = new List<HashSet<int>>();
        private readonly Dictionary<Vector2Int, List<int>> _cells = new Dictionary<Vector2Int, List<int>>();

        public IReadOnlyList<Vector3> Nodes => _nodes;

        public IEnumerable<int> GetNeighbours(int node) => _edges[node];

        protected override Task GenerateAsync(CancellationToken token)
        {
            var roads = _roadsDataGenerator.GetResult();
            for (int r = 0; r < roads.Count; r++)
            {
                int previous = -1;
                foreach (var position in roads[r].Positions)
                {
                    int node = GetOrAddNode(position);
                    if (previous >= 0 && previous != node)
                    {
                        _edges[previous].Add(node);
                        _edges[node].Add(previous);
                    }

                    previous = node;
                }

                Progress = (float)r / roads.Count;
            }

            return Task.CompletedTask;
        }

        private int GetOrAddNode(Vector3 position)
        {
            var cell = new Vector2Int(Mathf.FloorToInt(position.x / MergeDistance), Mathf.FloorToInt(position.z / MergeDistance));
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (_cells.TryGetValue(new Vector2Int(cell.x + dx, cell.y + dy), out var candidates))
                    {
                        foreach (int index in candidates)
                        {
                            if (Vector3.Distance(_nodes[index], position) < MergeDistance)
                            {
                                return index;
                            }
                        }
                    }
                }
            }

            _nodes.Add(position);
            _edges.Add(new HashSet<int>());
            if (!_cells.TryGetValue(cell, out var list))
            {
                _cells[cell] = list = new List<int>();
            }

            list.Add(_nodes.Count - 1);
            return _nodes.Count - 1;
        }
    }
}
