// Stand-in for Unity's LightShadows: the shadow kinds a light casts.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }
}
