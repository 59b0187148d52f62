// Stand-in for A* Pathfinding's NavmeshCut: a shape cut out of navmesh tiles; with no tiles it is never used for a cut.
using UnityEngine;

namespace Pathfinding
{
    public class NavmeshCut : MonoBehaviour
    {
        public virtual void UsedForCut()
        {
        }
    }
}
