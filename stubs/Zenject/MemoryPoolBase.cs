// Stand-in for Zenject's MemoryPoolBase: keeps despawned items for reuse and makes new ones through its binding.
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>
    /// Unlike Zenject's pools, this stub counts no active items and sets no maximum size.
    /// </summary>
    public abstract class MemoryPoolBase<TContract> : IMemoryPool, IPoolSetup
    {
        private readonly Stack<TContract> _inactive = new Stack<TContract>();
        private BindInfo _item;

        public void Despawn(TContract item)
        {
            if (_inactive.Contains(item))
            {
                throw new ZenjectException($"Tried to despawn an item of '{GetType()}' that is already in the pool");
            }
            OnDespawned(item);
            _inactive.Push(item);
        }

        void IMemoryPool.Despawn(object item)
        {
            Despawn((TContract)item);
        }

        void IPoolSetup.Setup(BindInfo item)
        {
            _item = item;
            for (int i = 0; i < item.InitialSize; i++)
            {
                _inactive.Push(CreateItem());
            }
        }

        object IPoolSetup.Spawn(object[] args)
        {
            return SpawnUntyped(args);
        }

        internal abstract object SpawnUntyped(object[] args);

        protected TContract GetInternal()
        {
            var item = _inactive.Count > 0 ? _inactive.Pop() : CreateItem();
            OnSpawned(item);
            return item;
        }

        protected virtual void OnCreated(TContract item)
        {
        }

        protected virtual void OnSpawned(TContract item)
        {
        }

        protected virtual void OnDespawned(TContract item)
        {
        }

        private TContract CreateItem()
        {
            if (_item == null)
            {
                throw new ZenjectException($"Pool '{GetType()}' was not bound with BindMemoryPool");
            }
            var item = (TContract)_item.Create(typeof(TContract), null);
            OnCreated(item);
            return item;
        }
    }
}
