// Stand-in for Unity's ScreenCapture: nothing is rendered here, so the shot is a blank PNG image of the screen's size.
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, ImageConversion.SolidPng(Screen.width, Screen.height, 0, 0, 0));
        }
    }
}
