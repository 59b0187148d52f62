// Stand-in for Zenject's HashSetPool: shared reusable hash sets, emptied when despawned.
using System.Collections.Generic;

namespace Zenject
{
    public class HashSetPool<T> : StaticMemoryPool<HashSet<T>>
    {
        public static readonly HashSetPool<T> Instance = new HashSetPool<T>();

        protected override HashSet<T> Create()
        {
            return new HashSet<T>();
        }

        protected override void OnDespawned(HashSet<T> item)
        {
            item.Clear();
        }
    }
}
