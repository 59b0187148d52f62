// Stand-in for Zenject's MemoryPool family: Spawn takes an item from the pool and hands it the spawn arguments through Reinitialize.
namespace Zenject
{
    public class MemoryPool<TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn()
        {
            var item = GetInternal();
            Reinitialize(item);
            return item;
        }

        protected virtual void Reinitialize(TValue item)
        {
        }

        internal override object SpawnUntyped(object[] args)
        {
            return Spawn();
        }
    }

    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1)
        {
            var item = GetInternal();
            Reinitialize(param1, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TValue item)
        {
        }

        internal override object SpawnUntyped(object[] args)
        {
            return Spawn((TParam1)args[0]);
        }
    }

    public class MemoryPool<TParam1, TParam2, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2)
        {
            var item = GetInternal();
            Reinitialize(param1, param2, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TValue item)
        {
        }

        internal override object SpawnUntyped(object[] args)
        {
            return Spawn((TParam1)args[0], (TParam2)args[1]);
        }
    }

    public class MemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            var item = GetInternal();
            Reinitialize(param1, param2, param3, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TParam3 p3, TValue item)
        {
        }

        internal override object SpawnUntyped(object[] args)
        {
            return Spawn((TParam1)args[0], (TParam2)args[1], (TParam3)args[2]);
        }
    }
}
