// Stand-in for Unity's LayoutGroup: holds how children are aligned (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }
}
