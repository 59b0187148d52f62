// Stand-in for Unity's CursorMode: how a cursor image is drawn.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }
}
