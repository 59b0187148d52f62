/*
 * Weighted random picker. Add appends an element together with the running sum of weights, so the
 * element list and the partial-sum list stay parallel index for index. Selection scales a bias in
 * [0, 1] by the total weight and binary-searches for the first partial sum above it. When the
 * weights total zero, selection falls back to a uniform pick through the GetRandom extension,
 * using the supplied Unity.Mathematics Random if one is given. There is no removal, only Clear.
 */
using System.Collections;
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Extensions;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace Utilities.Collections
{
    public class DynamicWeightedSet<T> : IEnumerable<T> where T : class
    {
        readonly List<T> _elements = new ();
        readonly List<float> _partialSums = new ();

        public int Count => _elements.Count;
        public List<T> Elements => _elements;

        public void Add(T e, float weight)
        {
            _elements.Add(e);
            if (_partialSums.Count == 0)
            {
                _partialSums.Add(weight);
            }
            else
            {
                // For example, weights 2, 1 and 3 give partial sums 2, 3 and 6.
                var weightSum = _partialSums[^1] + weight;
                _partialSums.Add(weightSum);
            }
        }
   
        public T GetRandomElement()
        {
            var randomBias = UnityEngine.Random.Range(0f, 1f);
            return GetRandomElementByBias(randomBias);
        }
        
        public T GetRandomElement(ref Random random)
        {
            var randomBias = random.NextFloat();
            return GetRandomElementByBias(randomBias, random);
        }

        public T GetRandomElementByBias(float bias, Random? random = null)
        {
            if(_elements.Count == 0)
            {
                return default;
            }
            int lowIndex = 0;
            int highIndex = _partialSums.Count - 1;

            if (highIndex < lowIndex)
            {
                return default;
            }

            var sum = _partialSums[highIndex];
            // With sums 2, 3 and 6 and a bias of 0.5, weight is 3. Index 1 is skipped because 3 is
            // not below 3, and index 2 is returned; a bias of 1 always lands on the last element.
            var weight = bias * sum;
            
            while (lowIndex != highIndex)
            {
                var medianIndex = (lowIndex + highIndex) / 2;
                
                // A zero total means no weighted choice is possible, so the loop stops and the
                // uniform fallback below runs.
                if (_partialSums[highIndex] == 0)
                {
                    break;
                }
                
                if (weight < _partialSums[medianIndex])
                {
                    highIndex = medianIndex;
                }
                else
                {
                    lowIndex = medianIndex + 1;
                }
            }

            if (_partialSums[highIndex] == 0)
            {
                if (random == null)
                {
                    return _elements.GetRandom();
                }

                var randomValue = random.Value;
                return _elements.GetRandom(ref randomValue);
            }

            // The loop only ends with lowIndex equal to highIndex, so either index names the
            // chosen element.
            return _elements[lowIndex];
        }
        
        public void Clear()
        {
            _elements.Clear();
            _partialSums.Clear();
        }
        
        public IEnumerator<T> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
