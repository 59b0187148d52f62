// Stand-in for Unity's GUIStyle: holds the settings of an immediate-mode GUI style.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                return;
            }
            // Only these five settings are copied, whereas Unity's copy constructor copies the
            // whole style.
            normal.textColor = other.normal.textColor;
            hover.textColor = other.hover.textColor;
            focused.textColor = other.focused.textColor;
            alignment = other.alignment;
            fixedWidth = other.fixedWidth;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public float fixedWidth { get; set; }
    }
}
