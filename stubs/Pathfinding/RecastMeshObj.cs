// Stand-in for A* Pathfinding's RecastMeshObj: how a mesh counts for the navmesh; holds its settings.
using UnityEngine;

namespace Pathfinding
{
    public class RecastMeshObj : MonoBehaviour
    {
        public enum Mode
        {
            ExcludeFromGraph,
            UnwalkableSurface,
            WalkableSurface,
            WalkableSurfaceWithSeparateSurfaceID,
            WalkableSurfaceWithTag
        }

        public Mode mode = Mode.WalkableSurface;
        public bool dynamic = true;
        public int surfaceID = 1;
        public bool solid;
    }
}
