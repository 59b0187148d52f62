/*
 * Writes a data tile as UTF-8 JSON, either as is or GZip-compressed, and reads either form back.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using MapOperator.Runtime.Data.Dto;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Serializers
{
    public static class MapDataSerializer
    {
        public static byte[] Serialize(DataTile data, SerializerType type)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            if (type == SerializerType.Json)
            {
                return bytes;
            }

            using var output = new MemoryStream();
            // The GZip stream is closed before ToArray so that its final block and footer reach
            // the memory stream; reading the output inside this block would lose them.
            using (var zip = new GZipStream(output, CompressionLevel.Optimal))
            {
                zip.Write(bytes, 0, bytes.Length);
            }

            return output.ToArray();
        }

        /// <summary>
        /// Reads either format: GZip data is recognised by its header.
        /// </summary>
        public static DataTile Deserialize(byte[] bytes)
        {
            // 0x1f 0x8b are the GZip magic bytes. Any other input, including a buffer of two bytes
            // or fewer, is parsed as JSON directly.
            if (bytes.Length > 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
            {
                using var input = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
                using var output = new MemoryStream();
                input.CopyTo(output);
                bytes = output.ToArray();
            }

            return JsonConvert.DeserializeObject<DataTile>(Encoding.UTF8.GetString(bytes));
        }
    }
}
