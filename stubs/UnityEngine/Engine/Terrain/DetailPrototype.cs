// Stand-in for Unity's DetailPrototype: one kind of grass or detail mesh on a terrain.
namespace UnityEngine
{
    public sealed class DetailPrototype
    {
    }
}
