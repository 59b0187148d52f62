// Stand-in for Unity's TrailRenderer: nothing is drawn; holds its settings.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;

        public void Clear()
        {
        }
    }
}
