// Stand-in for Unity's Cursor: there is no pointer to draw here, so setting its image does nothing.
namespace UnityEngine
{
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
