// Stand-in for A* Pathfinding's ListExtensions: list helpers.
using System.Collections.Generic;

namespace Pathfinding.Util
{
    public static class ListExtensions
    {
        public static void ClearFast<T>(this List<T> list)
        {
            list.Clear();
        }
    }
}
