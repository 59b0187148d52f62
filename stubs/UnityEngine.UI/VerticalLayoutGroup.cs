// Stand-in for Unity's VerticalLayoutGroup: a layout group stacking children vertically.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : LayoutGroup
    {
    }
}
