/*
 * Destroys every child of a transform immediately, going from the last index because each
 * destruction shortens the child list.
 */
using UnityEngine;

public static class ObjectsDestroyer
{
   public static void DestroyChildren(Transform container)
   {
       for (var i = container.childCount - 1; i >= 0; i--)
       {
           Object.DestroyImmediate(container.GetChild(i).gameObject);
       }
   }
}
