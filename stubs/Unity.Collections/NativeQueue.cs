// Stand-in for Unity's NativeQueue<T>: a queue backed by a managed Queue; copies share it.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeQueue<T> : IDisposable where T : struct
    {
        private Queue<T> _items;

        public NativeQueue(Allocator allocator)
        {
            _items = new Queue<T>();
        }

        public int Count => _items.Count;

        public void Enqueue(T value) => _items.Enqueue(value);

        public T Dequeue() => _items.Dequeue();

        public void Dispose()
        {
            _items = null;
        }
    }
}
