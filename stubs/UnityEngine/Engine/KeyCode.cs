// Stand-in for Unity's KeyCode: the key and mouse button codes the code names.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329
    }
}
