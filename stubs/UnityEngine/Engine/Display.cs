// Stand-in for Unity's Display: the one display, sized like the Screen.
namespace UnityEngine
{
    public class Display
    {
        public static Display main { get; } = new Display();

        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }
}
