// Stand-in for A* Pathfinding's NodeLink2: a link between this object and an end point; holds its settings, as there are no navmesh nodes to join.
using UnityEngine;

namespace Pathfinding
{
    public class NodeLink2 : GraphModifier
    {
        public Transform end;
        public float costFactor = 1f;

        public Transform StartTransform => transform;

        public Transform EndTransform => end;

        public virtual void Apply(bool forceNewCheck = false)
        {
        }
    }
}
