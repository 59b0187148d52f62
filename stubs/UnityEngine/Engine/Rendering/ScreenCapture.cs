// Stand-in for Unity's ScreenCapture: there is no screen here, so the shot is written as an empty image file.
using System;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, Array.Empty<byte>());
        }
    }
}
