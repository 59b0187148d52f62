// Stand-in for Unity's VideoClip: a video's length; no frames are kept.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }
}
