using System.Collections.Generic;
using RBush;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Collections
{
    /// <summary>
    /// A spatial index of boxes on the ground plane. An object must be deleted before its box
    /// changes, or it can no longer be found.
    /// </summary>
    public class RTree<T> where T : IBoundingBoxUser
    {
        private readonly RBush<T> _tree;

        public int Count => _tree.Count;

        public RTree(int maxEntries = 9)
        {
            _tree = new RBush<T>(maxEntries);
        }

        public void Insert(T item) => _tree.Insert(item);

        public void BulkLoad(IEnumerable<T> items) => _tree.BulkLoad(items);

        public bool Delete(T item) => _tree.Delete(item);

        public void Clear() => _tree.Clear();

        public IReadOnlyList<T> Search(ref Rect rect)
        {
            var envelope = new Envelope(rect.xMin, rect.yMin, rect.xMax, rect.yMax);
            return _tree.Search(envelope);
        }

        public IReadOnlyList<T> Search(Rect rect) => Search(ref rect);

        public IReadOnlyList<T> Search() => _tree.Search();
    }
}
