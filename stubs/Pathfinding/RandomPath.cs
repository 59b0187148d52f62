// Stand-in for A* Pathfinding's RandomPath: a wander from a start point; with no graph to walk it stays at the start.
using UnityEngine;

namespace Pathfinding
{
    public class RandomPath : ABPath
    {
        public int searchLength;
        public int spread = 5000;

        public static RandomPath Construct(Vector3 start, int length, OnPathDelegate callback = null)
        {
            var p = new RandomPath();
            p.Setup(start, start, callback);
            p.searchLength = length;
            return p;
        }

        protected override void Compute()
        {
            vectorPath.Clear();
            vectorPath.Add(startPoint);
            CompleteState = PathCompleteState.Complete;
        }
    }
}
