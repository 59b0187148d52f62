// Stand-in for Unity's DownloadHandlerBuffer: keeps the received bytes in memory.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
