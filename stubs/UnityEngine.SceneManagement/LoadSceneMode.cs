// Stand-in for Unity's LoadSceneMode: whether a load replaces the open scenes.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
