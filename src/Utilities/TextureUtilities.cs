/*
 * Copies pixels between GPU render targets and CPU textures, and reads files into bytes or
 * textures. ToTexture2D and Resize both copy pixels by making a render texture active and calling
 * ReadPixels. The file readers open the path with OpenOrCreate and read its whole length in one
 * call.
 */
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Utilities
{
    public static class TextureUtilities
    {
        /// <summary>
        /// Copies the render texture into the caller's buffer starting at the bottom-left corner,
        /// then restores the render texture that was active before. The buffer should be at least
        /// as large as rTex.
        /// </summary>
        public static Texture2D ToTexture2D(this RenderTexture rTex, Texture2D buffer)
        {
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = rTex;
            buffer.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
            buffer.Apply();
            RenderTexture.active = previous;
            return buffer;
        }
        
        /// <summary>
        /// Scales the texture by blitting it into a temporary render texture of the target size,
        /// resizing the texture to match and reading the pixels back. The compress and apply steps
        /// then leave it compressed and no longer readable, and any failure there is logged.
        /// </summary>
        public static void Resize(Texture2D texture2D, int targetX, int targetY, bool mipmap = true, FilterMode filter = FilterMode.Bilinear)
        {
            var renderTexture = RenderTexture.GetTemporary(targetX, targetY, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            renderTexture.antiAliasing = 8;
            renderTexture.anisoLevel = 4;
            renderTexture.wrapMode = TextureWrapMode.Clamp;
            RenderTexture.active = renderTexture;
            Graphics.Blit(texture2D, renderTexture);
           
            texture2D.Reinitialize(targetX, targetY, texture2D.format, mipmap);
            texture2D.filterMode = filter;

            try
            {
                texture2D.ReadPixels(new Rect(0.0f, 0.0f, targetX, targetY), 0, 0);
                texture2D.Compress(true);
                texture2D.Apply(true, true);
            }
            catch
            {
                Debug.LogError("Read/Write is not enabled on texture " + texture2D.name);
            }

            RenderTexture.ReleaseTemporary(renderTexture);
        }
        
        public static Texture2D LoadTexture(string screenshotPath)
        {
            // OpenOrCreate creates an empty file when the path does not exist.
            using (FileStream sourceImage = File.Open(screenshotPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                byte[] textureBytes = new byte[sourceImage.Length];
                sourceImage.Read(textureBytes, 0, (int) sourceImage.Length);

                // LoadImage resizes this 1x1 placeholder to the size of the decoded image.
                Texture2D resultTexture = new Texture2D(1, 1);

                resultTexture.LoadImage(textureBytes);
                return resultTexture;
            }
        }
        
        public static async Task<byte[]> LoadBytesAsync(string path) 
        {
            using FileStream stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            byte[] bytes = new byte[ stream.Length ];
            await stream.ReadAsync( bytes, 0, (int)stream.Length );

            return bytes; 
        }
        
    }
}
