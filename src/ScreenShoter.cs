/*
 * Saves screenshots. CaptureScreenshot writes the whole screen as a PNG into a Documents
 * subfolder, named by scene and local time. CaptureScreenshotFromCamera renders one camera into a
 * temporary render texture, reads its pixels, encodes a JPG and writes it to the given path.
 */
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenShoter : MonoBehaviour
{
    private static readonly string path = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
        "ZombielandScreenshots"
    );

    public static void CaptureScreenshot()
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // The format depends on the current culture, so slashes, spaces and colons are replaced to
        // keep the file name valid.
        var dateAndTime = System.DateTime.Now.ToString();
        dateAndTime = dateAndTime.Replace("/", "-");
        dateAndTime = dateAndTime.Replace(" ", "_");
        dateAndTime = dateAndTime.Replace(":", "-");

        ScreenCapture.CaptureScreenshot(path + "/" + SceneManager.GetActiveScene().name + "_" + dateAndTime +
                                        ".png");
    }

    public static async void CaptureScreenshotFromCamera(Camera camera, string snapshotPath,
        int width = 0, int height = 0)
    {
        var currentResolution = Screen.currentResolution;
        // Zero or negative sizes fall back to the current screen resolution.
        if (width <= 0)
            width = currentResolution.width;
        if (height <= 0)
            height = currentResolution.height;

        var rt = new RenderTexture(width, height, 24);
        camera.targetTexture = rt;
        var screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        camera.Render();

        // ReadPixels reads from the active render texture, so it must come after Render and this
        // assignment.
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        // Resetting the target lets the camera draw to the screen again.
        camera.targetTexture = null;
        RenderTexture.active = null;

        Object.Destroy(rt);
        var bytes = screenShot.EncodeToJPG();

        using (var fs = new FileStream(snapshotPath, FileMode.Create, FileAccess.ReadWrite))
        {
            // The method is async void, so callers cannot wait for the write to finish.
            await Task.Run(() => fs.WriteAsync(bytes, 0, bytes.Length));
        }
    }
}
