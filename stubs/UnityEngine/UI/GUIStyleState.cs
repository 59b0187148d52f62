// Stand-in for Unity's GUIStyleState: the look of a GUIStyle in one state.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }
}
