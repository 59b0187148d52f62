using System.Collections.Generic;

namespace Utilities.Collections
{
    /// <summary>
    /// Items with weights, drawn at random in proportion to their weights.
    /// </summary>
    public class WeightedList<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly List<float> _cumulativeWeights = new List<float>();
        private float _totalWeight;

        public int Count => _items.Count;

        /// <summary>
        /// Items of zero or negative weight are never drawn. Passing isLast is accepted for callers
        /// that mark the end of filling; the list is ready after every Add anyway.
        /// </summary>
        public void Add(T item, float weight, bool isLast = false)
        {
            if (weight > 0f)
            {
                _totalWeight += weight;
            }

            _items.Add(item);
            _cumulativeWeights.Add(_totalWeight);
        }

        public void Clear()
        {
            _items.Clear();
            _cumulativeWeights.Clear();
            _totalWeight = 0f;
        }

        /// <summary>
        /// A random item, or the default value when nothing has weight.
        /// </summary>
        public T Next()
        {
            if (_totalWeight <= 0f)
            {
                return default;
            }

            float roll = UnityEngine.Random.value * _totalWeight;
            for (int i = 0; i < _items.Count; i++)
            {
                if (roll < _cumulativeWeights[i])
                {
                    return _items[i];
                }
            }

            return _items[_items.Count - 1];
        }
    }
}
