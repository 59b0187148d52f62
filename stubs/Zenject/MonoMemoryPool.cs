// Stand-in for Zenject's MonoMemoryPool: a pool of components whose GameObjects are active only while spawned.
using UnityEngine;

namespace Zenject
{
    public class MonoMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            MonoPoolItems.Created(item, ref _originalParent);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            MonoPoolItems.Despawned(item, _originalParent);
        }
    }
}
