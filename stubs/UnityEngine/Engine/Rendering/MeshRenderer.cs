// Stand-in for Unity's MeshRenderer: a Renderer for a MeshFilter's mesh; holds values only.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
