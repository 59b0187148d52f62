// Stand-in for Zenject's ListPool: shared reusable lists, emptied when despawned.
using System.Collections.Generic;

namespace Zenject
{
    public class ListPool<T> : StaticMemoryPool<List<T>>
    {
        public static readonly ListPool<T> Instance = new ListPool<T>();

        protected override List<T> Create()
        {
            return new List<T>();
        }

        protected override void OnDespawned(List<T> item)
        {
            item.Clear();
        }
    }
}
