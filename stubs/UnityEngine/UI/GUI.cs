// Stand-in for Unity's immediate-mode GUI class: holds the active skin.
namespace UnityEngine
{
    public class GUI
    {
        private static GUISkin _skin;

        public static GUISkin skin
        {
            get { return _skin ??= new GUISkin(); }
            set { _skin = value; }
        }
    }
}
