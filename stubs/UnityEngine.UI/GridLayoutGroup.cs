// Stand-in for Unity's GridLayoutGroup: a layout group holding its grid constraint.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }
}
