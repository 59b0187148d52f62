// Stand-in for Unity's GraphicRaycaster: marks a canvas as receiving pointer raycasts.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
