// Stand-in for ModestTree's LinqExtensions: the sequence helpers the game calls.
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> sequence)
        {
            return !sequence.Any();
        }

        public static int IndexOf<T>(this IList<T> list, T item)
        {
            return list.IndexOf(item);
        }
    }
}
