// Stand-in for A* Pathfinding's GraphUpdateScene: a component that queues a graph update at its position.
using UnityEngine;

namespace Pathfinding
{
    public class GraphUpdateScene : GraphModifier
    {
        public void Apply()
        {
            if (AstarPath.active != null)
            {
                AstarPath.active.UpdateGraphs(new GraphUpdateObject(new Bounds(transform.position, Vector3.zero)));
            }
        }
    }
}
