// Stand-in for Zenject's StaticMemoryPool: a shared pool of reusable objects, cleaned when despawned.
using System.Collections.Generic;

namespace Zenject
{
    public abstract class StaticMemoryPool<TValue> where TValue : class
    {
        private readonly Stack<TValue> _inactive = new Stack<TValue>();

        public TValue Spawn()
        {
            lock (_inactive)
            {
                return _inactive.Count > 0 ? _inactive.Pop() : Create();
            }
        }

        /// <summary>
        /// Unlike Zenject, despawning the same item twice is not checked here.
        /// </summary>
        public void Despawn(TValue item)
        {
            OnDespawned(item);
            lock (_inactive)
            {
                _inactive.Push(item);
            }
        }

        protected abstract TValue Create();

        protected abstract void OnDespawned(TValue item);
    }
}
