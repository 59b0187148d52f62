// Stand-in for A* Pathfinding's Path: a path request and its result, with its claims, tags and error state.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public enum PathCompleteState
    {
        NotCalculated,
        Error,
        Complete,
        Partial
    }

    public abstract class Path
    {
        private readonly List<object> _claims = new List<object>();
        private bool _done;

        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();
        public NNConstraint nnConstraint = NNConstraint.Default;
        public int enabledTags = -1;
        public int[] tagPenalties;
        public OnPathDelegate callback;

        public PathCompleteState CompleteState { get; protected set; }

        public bool error => CompleteState == PathCompleteState.Error;

        public string errorLog { get; private set; } = "";

        public bool IsDone()
        {
            return _done;
        }

        public void FailWithError(string msg)
        {
            CompleteState = PathCompleteState.Error;
            errorLog += msg;
        }

        public void Claim(object o)
        {
            // Claims are only listed here: duplicate or unclaimed objects are not rejected and
            // releasing the last claim does not recycle the path, as the library does.
            _claims.Add(o);
        }

        public void Release(object o)
        {
            _claims.Remove(o);
        }

        public float GetTotalLength()
        {
            float length = 0f;
            for (int i = 1; i < vectorPath.Count; i++)
            {
                length += (vectorPath[i] - vectorPath[i - 1]).magnitude;
            }

            return length;
        }

        public uint GetTagPenalty(int tag)
        {
            return tagPenalties != null && tag < tagPenalties.Length ? (uint)tagPenalties[tag] : 0u;
        }

        public bool CanTraverse(GraphNode node)
        {
            return node.Walkable && ((enabledTags >> (int)node.Tag) & 1) != 0;
        }

        // Fills the result; with no navmesh every request is answered by the straight route.
        protected virtual void Compute()
        {
        }

        internal void Calculate()
        {
            if (!error)
            {
                Compute();
            }
        }

        internal void MarkDone()
        {
            _done = true;
        }

        internal void Return()
        {
            _done = true;
            callback?.Invoke(this);
        }
    }
}
