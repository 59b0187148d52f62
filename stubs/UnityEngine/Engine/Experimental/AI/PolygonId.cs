// Stand-in for Unity's experimental PolygonId: names a navigation mesh polygon.
namespace UnityEngine.Experimental.AI
{
    public struct PolygonId
    {
    }
}
