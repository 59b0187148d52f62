/*
 * Reads a whole file asynchronously into memory and returns it as a string.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;

public static class AsyncUtilities
{
    public static async Task<string> ReadTextAsync(string path)
    {
        byte[] result;

        // FileShare.ReadWrite lets the file be opened even while another handle has it open for
        // writing.
        using (FileStream SourceStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                await SourceStream.CopyToAsync(memoryStream);
                result = memoryStream.ToArray();
            }
        }

        // Decoded as UTF-8, so non-ASCII characters come through as their original characters.
        return Encoding.UTF8.GetString(result);
    }
}
