// Stand-in for Unity's NativeSlice<T>: a view of part of a NativeArray, sharing its memory.
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeSlice<T> where T : struct
    {
        private readonly T[] _items;
        private readonly int _start;

        internal NativeSlice(T[] items, int start, int length)
        {
            _items = items;
            _start = start;
            Length = length;
        }

        public int Length { get; }

        public void Sort() => System.Array.Sort(_items, _start, Length, Comparer<T>.Default);
    }
}
