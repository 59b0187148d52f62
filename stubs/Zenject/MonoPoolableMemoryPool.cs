// Stand-in for Zenject's MonoPoolableMemoryPool family: a pool of IPoolable components, activated and told OnSpawned with the spawn arguments.
using UnityEngine;

namespace Zenject
{
    public class MonoPoolableMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component, IPoolable
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            MonoPoolItems.Created(item, ref _originalParent);
        }

        protected override void OnDespawned(TValue item)
        {
            item.OnDespawned();
            MonoPoolItems.Despawned(item, _originalParent);
        }

        protected override void Reinitialize(TValue item)
        {
            item.gameObject.SetActive(true);
            item.OnSpawned();
        }
    }

    public class MonoPoolableMemoryPool<TParam1, TParam2, TValue> : MemoryPool<TParam1, TParam2, TValue>
        where TValue : Component, IPoolable<TParam1, TParam2>
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            MonoPoolItems.Created(item, ref _originalParent);
        }

        protected override void OnDespawned(TValue item)
        {
            item.OnDespawned();
            MonoPoolItems.Despawned(item, _originalParent);
        }

        protected override void Reinitialize(TParam1 p1, TParam2 p2, TValue item)
        {
            item.gameObject.SetActive(true);
            item.OnSpawned(p1, p2);
        }
    }

    public class MonoPoolableMemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPool<TParam1, TParam2, TParam3, TValue>
        where TValue : Component, IPoolable<TParam1, TParam2, TParam3>
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            MonoPoolItems.Created(item, ref _originalParent);
        }

        protected override void OnDespawned(TValue item)
        {
            item.OnDespawned();
            MonoPoolItems.Despawned(item, _originalParent);
        }

        protected override void Reinitialize(TParam1 p1, TParam2 p2, TParam3 p3, TValue item)
        {
            item.gameObject.SetActive(true);
            item.OnSpawned(p1, p2, p3);
        }
    }
}
