// Stand-in for Unity's ParticleSystemRenderer: a Renderer for particles; holds values only.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
    }
}
