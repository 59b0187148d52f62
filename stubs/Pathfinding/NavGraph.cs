// Stand-in for A* Pathfinding's NavGraph: a graph of nodes answering nearest-node queries over them.
using System;
using UnityEngine;

namespace Pathfinding
{
    public abstract class NavGraph
    {
        public uint graphIndex;

        public abstract void GetNodes(Action<GraphNode> action);

        public void GetNodes(Func<GraphNode, bool> action)
        {
            bool going = true;
            GetNodes(node =>
            {
                if (going)
                {
                    going = action(node);
                }
            });
        }

        public int CountNodes()
        {
            int count = 0;
            GetNodes(node => count++);
            return count;
        }

        /// <summary>
        /// Ignores constrainDistance, which in A* Pathfinding caps results at the maximum
        /// nearest-node distance.
        /// </summary>
        public virtual NNInfo GetNearest(Vector3 position, NNConstraint constraint = null)
        {
            GraphNode best = null;
            Vector3 bestPoint = position;
            float bestSqr = float.PositiveInfinity;
            GetNodes(node =>
            {
                if (constraint != null && !constraint.Suitable(node))
                {
                    return;
                }

                Vector3 point = node.ClosestPointOnNode(position);
                float sqr = (point - position).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    best = node;
                    bestPoint = point;
                    bestSqr = sqr;
                }
            });
            return best == null ? new NNInfo(null, position, 0f) : new NNInfo(best, bestPoint, bestSqr);
        }
    }
}
