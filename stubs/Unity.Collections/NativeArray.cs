// Stand-in for Unity's NativeArray<T>: a fixed-length array backed by a managed array; copies share it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    /// <summary>
    /// Allocator and options are ignored, so elements always start zeroed; Dispose clears only this
    /// copy's reference, so other copies stay usable, unlike Unity's.
    /// </summary>
    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] _items;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            _items = new T[length];
        }

        public int Length => _items.Length;
        public bool IsCreated => _items != null;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public NativeSlice<T> Slice(int start, int length) => new NativeSlice<T>(_items, start, length);

        public T[] ToArray() => (T[])_items.Clone();

        public void Dispose()
        {
            _items = null;
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
