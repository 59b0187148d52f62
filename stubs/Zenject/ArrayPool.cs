// Stand-in for Zenject's ArrayPool: one shared pool of reusable arrays per length, cleared when despawned.
using System;
using System.Collections.Generic;

namespace Zenject
{
    public class ArrayPool<T> : StaticMemoryPool<T[]>
    {
        private static readonly Dictionary<int, ArrayPool<T>> Pools = new Dictionary<int, ArrayPool<T>>();
        private readonly int _length;

        private ArrayPool(int length)
        {
            _length = length;
        }

        public static ArrayPool<T> GetPool(int length)
        {
            lock (Pools)
            {
                if (!Pools.TryGetValue(length, out var pool))
                {
                    pool = new ArrayPool<T>(length);
                    Pools[length] = pool;
                }
                return pool;
            }
        }

        protected override T[] Create()
        {
            return new T[_length];
        }

        protected override void OnDespawned(T[] item)
        {
            Array.Clear(item, 0, item.Length);
        }
    }
}
