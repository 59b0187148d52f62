// Stand-in for Unity's AudioClip: a sound's name and length; no samples are kept.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
