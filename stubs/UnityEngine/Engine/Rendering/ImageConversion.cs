// Stand-in for Unity's ImageConversion: reads a PNG or JPEG's size into a texture; a texture is encoded by the JpegLibrary package as a black JPEG of its size (pixels are not kept), and a blank PNG is made of one colour.
using System;
using System.Buffers;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using JpegLibrary;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>Takes the width and height from the PNG header or the JPEG frame; false for other data.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            // Only the size and format are taken and markNonReadable is ignored, unlike Unity,
            // which decodes the pixels into the texture and, when asked, drops its readable copy.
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

        /// <summary>
        /// Unity encodes the texture's own pixels; this stub ignores them and writes a black
        /// single-component JPEG of the same size.
        /// </summary>
        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            var encoder = new JpegEncoder();
            encoder.SetQuantizationTable(JpegStandardQuantizationTable.GetLuminanceTable(JpegElementPrecision.Precision8Bit, 0));
            encoder.SetHuffmanTable(true, 0, JpegStandardHuffmanEncodingTable.GetLuminanceDCTable());
            encoder.SetHuffmanTable(false, 0, JpegStandardHuffmanEncodingTable.GetLuminanceACTable());
            encoder.AddComponent(0, 0, 0, 0, 1, 1);
            encoder.SetInputReader(new BlackBlocks(tex.width, tex.height));
            var output = new ArrayBufferWriter<byte>();
            encoder.SetOutput(output);
            encoder.Encode();
            return output.WrittenSpan.ToArray();
        }

        private sealed class BlackBlocks : JpegBlockInputReader
        {
            public BlackBlocks(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public override int Width { get; }

            public override int Height { get; }

            public override void ReadBlock(ref short blockRef, int componentIndex, int x, int y) => MemoryMarshal.CreateSpan(ref blockRef, 64).Clear();
        }

        /// <summary>A PNG of the size in one opaque colour.</summary>
        internal static byte[] SolidPng(int width, int height, byte r, byte g, byte b)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 3];
                for (int x = 0; x < width; x++)
                {
                    row[1 + x * 3] = r;
                    row[2 + x * 3] = g;
                    row[3 + x * 3] = b;
                }

                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }

            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var chunk = new byte[12 + data.Length];
            BigEndian(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
                }
            }

            BigEndian(chunk, 8 + data.Length, (int)~crc);
            png.Write(chunk, 0, chunk.Length);
        }

        private static void BigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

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
