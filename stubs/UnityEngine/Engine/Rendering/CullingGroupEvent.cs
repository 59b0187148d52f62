// Stand-in for Unity's CullingGroupEvent: a change of a culling sphere's visibility.
namespace UnityEngine
{
    public struct CullingGroupEvent
    {
        public int index { get; }
        public bool hasBecomeVisible { get; }
        public bool hasBecomeInvisible { get; }
    }
}
