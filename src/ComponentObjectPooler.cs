using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed number of components, each on its own object, lent out one at a time: Get gives a
/// free one (null when all are out) and Return frees it again.
/// </summary>
public class ComponentObjectPooler<T> where T : Component
{
    private readonly Stack<T> _free = new Stack<T>();
    private readonly HashSet<T> _lent = new HashSet<T>();

    public ComponentObjectPooler(int size)
    {
        for (int i = 0; i < size; i++)
        {
            var holder = new GameObject($"Pooled {typeof(T).Name} {i}");
            _free.Push(holder.AddComponent<T>());
        }
    }

    public T Get()
    {
        while (_free.Count > 0)
        {
            T item = _free.Pop();
            // Objects destroyed with their scene are skipped.
            if (item)
            {
                _lent.Add(item);
                return item;
            }
        }

        return null;
    }

    public void Return(T item)
    {
        if (item && _lent.Remove(item))
        {
            _free.Push(item);
        }
    }
}
