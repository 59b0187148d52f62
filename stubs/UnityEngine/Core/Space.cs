// Stand-in for Unity's Space: the coordinate space of a Transform operation.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }
}
