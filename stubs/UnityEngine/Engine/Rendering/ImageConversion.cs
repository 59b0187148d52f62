// Stand-in for Unity's ImageConversion: reads a PNG or JPEG's size into a texture; encoding gives an empty image.
using System;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>Takes the width and height from the PNG header or the JPEG frame; false for other data.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }

            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.Reinitialize(ReadBigEndian(data, 16, 4), ReadBigEndian(data, 20, 4), TextureFormat.RGBA32, true);
                return true;
            }

            if (data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }

            int i = 2;
            while (i + 9 < data.Length && data[i] == 0xFF)
            {
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    tex.Reinitialize(ReadBigEndian(data, i + 7, 2), ReadBigEndian(data, i + 5, 2), TextureFormat.RGB24, true);
                    return true;
                }

                i += 2 + ReadBigEndian(data, i + 2, 2);
            }

            return false;
        }

        public static byte[] EncodeToJPG(this Texture2D tex) => Array.Empty<byte>();

        private static int ReadBigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }

            return value;
        }
    }
}
