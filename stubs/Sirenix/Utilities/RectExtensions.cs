// Stand-in for Sirenix.Utilities' Rect helpers: Expand grows a rect by the same amount on every side.
using UnityEngine;

namespace Sirenix.Utilities
{
    public static class RectExtensions
    {
        public static Rect Expand(this Rect rect, float expand)
        {
            return new Rect(rect.x - expand, rect.y - expand, rect.width + 2f * expand, rect.height + 2f * expand);
        }
    }
}
