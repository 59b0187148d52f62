// Stand-in for A* Pathfinding's GraphUpdateObject: a request to update the graphs inside some bounds.
using UnityEngine;

namespace Pathfinding
{
    public class GraphUpdateObject
    {
        public Bounds bounds;
        public NNConstraint nnConstraint = NNConstraint.None;

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }
    }
}
