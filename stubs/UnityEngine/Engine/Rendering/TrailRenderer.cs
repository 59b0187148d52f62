// Stand-in for Unity's TrailRenderer: nothing is drawn.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
    }
}
