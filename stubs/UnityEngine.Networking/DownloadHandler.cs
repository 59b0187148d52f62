// Stand-in for Unity's DownloadHandler: keeps the bytes a request received.
namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        public byte[] data { get; private set; }

        internal virtual void Receive(byte[] bytes)
        {
            data = bytes;
        }
    }
}
