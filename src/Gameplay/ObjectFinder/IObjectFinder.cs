/*
 * Declares a rectangle query for objects; T is covariant.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.ObjectFinder
{
    public interface IObjectFinder<out T>
    {
        IEnumerable<T> GetObjectsIn(Rect rect);
    }
}
