// Stand-in for Unity's ScreenCapture: nothing is rendered here, so the shot is a blank PNG image of the screen's size.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            var rows = new MemoryStream();
            using (var zlib = new ZLibStream(rows, CompressionLevel.Fastest, true))
            {
                // Each row is its filter byte and its black pixels, three bytes each.
                zlib.Write(new byte[Screen.height * (1 + Screen.width * 3)]);
            }

            var header = new byte[13];
            WriteBigEndian(header, 0, Screen.width);
            WriteBigEndian(header, 4, Screen.height);
            header[8] = 8;
            header[9] = 2;
            using FileStream file = File.Create(filename);
            file.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            WriteChunk(file, "IHDR", header);
            WriteChunk(file, "IDAT", rows.ToArray());
            WriteChunk(file, "IEND", new byte[0]);
        }

        /// <summary>Length, type, data and the CRC-32 of type and data.</summary>
        private static void WriteChunk(Stream file, string type, byte[] data)
        {
            var chunk = new byte[12 + data.Length];
            WriteBigEndian(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
                }
            }

            WriteBigEndian(chunk, 8 + data.Length, (int)~crc);
            file.Write(chunk);
        }

        private static void WriteBigEndian(byte[] data, int offset, int value)
        {
            for (int i = 0; i < 4; i++)
            {
                data[offset + i] = (byte)(value >> (24 - 8 * i));
            }
        }
    }
}
