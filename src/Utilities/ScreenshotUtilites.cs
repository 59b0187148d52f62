/*
 * Captures the screen to a PNG file in Unity's temporary cache folder, named after the current
 * local time. It can then load that file back as a texture through TextureUtilities.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Utilities
{
    public static class ScreenshotUtilites
    {
        public static string TakeSnapshot()
        {
            string screenshotName = DateTime.Now.ToString(CultureInfo.CurrentCulture);
            // The date text for the current culture can contain slashes, spaces and colons, which
            // are replaced so the result is a single valid file name.
            screenshotName = screenshotName.Replace("/", "-");
            screenshotName = screenshotName.Replace(" ", "_");
            screenshotName = screenshotName.Replace(":", "-");

            if (Directory.Exists(Application.temporaryCachePath) == false)
                Directory.CreateDirectory(Application.temporaryCachePath);

            var filepath = Path.Combine(Application.temporaryCachePath, screenshotName + ".png");
            ScreenCapture.CaptureScreenshot(filepath);
            return filepath;
        }

        public static Texture2D LoadScreenShot(string screenshotPath)
        {
            return TextureUtilities.LoadTexture(screenshotPath);
        }
    }
}
