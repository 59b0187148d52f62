// Stand-in for Unity's NativeList<T>: a growable list backed by a managed List; copies share it.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    /// <summary>
    /// The allocator is ignored; Dispose clears only this copy's reference, so other copies keep
    /// the list, whereas Unity's frees it for all copies.
    /// </summary>
    public struct NativeList<T> : IDisposable where T : struct
    {
        private List<T> _items;

        public NativeList(Allocator allocator) : this(0, allocator)
        {
        }

        public NativeList(int initialCapacity, Allocator allocator)
        {
            _items = new List<T>(initialCapacity);
        }

        public int Length => _items.Count;
        public bool IsCreated => _items != null;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public void Add(T value) => _items.Add(value);

        public void Add(ref T value) => _items.Add(value);

        public void RemoveAt(int index) => _items.RemoveAt(index);

        public bool Contains(T value) => _items.Contains(value);

        public int IndexOf(T value) => _items.IndexOf(value);

        /// <summary>Opens count default-valued slots at index.</summary>
        public void InsertRange(int index, int count) => _items.InsertRange(index, new T[count]);

        public void Sort() => _items.Sort();

        public int BinarySearch(T value) => _items.BinarySearch(value);

        public int BinarySearch(T value, IComparer<T> comparer) => _items.BinarySearch(value, comparer);

        public void Dispose()
        {
            _items = null;
        }
    }
}
