// Stand-in for Sirenix.Utilities' Rect helpers: Expand grows a rect on every side, AlignCenterXY resizes it about its centre.
using UnityEngine;

namespace Sirenix.Utilities
{
    public static class RectExtensions
    {
        public static Rect Expand(this Rect rect, float expand)
        {
            return new Rect(rect.x - expand, rect.y - expand, rect.width + 2f * expand, rect.height + 2f * expand);
        }

        public static Rect AlignCenterXY(this Rect rect, float width, float height)
        {
            Vector2 center = rect.center;
            return new Rect(center.x - width * 0.5f, center.y - height * 0.5f, width, height);
        }
    }
}
