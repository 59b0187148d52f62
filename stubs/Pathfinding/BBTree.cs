// Stand-in for A* Pathfinding's BBTree: a tile's bounding-box tree; holds the area it covers.
using UnityEngine;

namespace Pathfinding
{
    public class BBTree
    {
        public Rect Size { get; set; }
    }
}
