using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MapOperator.Runtime.Providers.IO
{
    public static class FileWriter
    {
        /// <summary>
        /// Writes the bytes to a temporary file first and then moves it over the target, so a
        /// failed write never leaves half a file behind.
        /// </summary>
        public static async Task WriteFileAsync(string path, byte[] data, CancellationToken token)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string temporary = path + ".tmp";
            await File.WriteAllBytesAsync(temporary, data, token);
            File.Move(temporary, path, true);
        }
    }
}
