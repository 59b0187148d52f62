// Stand-in for Unity's GUISkin: the styles of the immediate-mode GUI.
namespace UnityEngine
{
    public class GUISkin
    {
        public GUIStyle verticalScrollbarDownButton { get; set; } = new GUIStyle();
    }
}
