// Stand-in for A* Pathfinding's ABPath: a path from a start point to an end point; answered as the straight route [start, end].
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class ABPath : Path
    {
        public Vector3 originalStartPoint;
        public Vector3 originalEndPoint;
        public Vector3 startPoint;
        public Vector3 endPoint;
        public bool calculatePartial;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            var p = new ABPath();
            p.Setup(start, end, callback);
            return p;
        }

        public static ABPath FakePath(List<Vector3> vectorPath, List<GraphNode> nodePath = null)
        {
            var p = new ABPath();
            p.vectorPath = vectorPath;
            if (nodePath != null)
            {
                p.path = nodePath;
            }

            if (vectorPath.Count > 0)
            {
                p.Setup(vectorPath[0], vectorPath[vectorPath.Count - 1], null);
            }

            p.CompleteState = PathCompleteState.Complete;
            p.MarkDone();
            return p;
        }

        protected void Setup(Vector3 start, Vector3 end, OnPathDelegate onComplete)
        {
            originalStartPoint = startPoint = start;
            originalEndPoint = endPoint = end;
            callback = onComplete;
        }

        /// <summary>
        /// Graph nodes, tags and walkability are ignored here, so the path never fails or comes out
        /// partial, unlike the library's search.
        /// </summary>
        protected override void Compute()
        {
            vectorPath.Clear();
            vectorPath.Add(startPoint);
            vectorPath.Add(endPoint);
            CompleteState = PathCompleteState.Complete;
        }
    }
}
