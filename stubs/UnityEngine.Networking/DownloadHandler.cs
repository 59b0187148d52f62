// Stand-in for Unity's DownloadHandler: keeps the bytes a request received.
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] bytes)
        {
            data = bytes;
        }
    }
}
