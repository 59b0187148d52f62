// Shared steps of the component pools: pooled items sit inactive under the parent they were created under.
using UnityEngine;

namespace Zenject
{
    internal static class MonoPoolItems
    {
        public static void Created(Component item, ref Transform originalParent)
        {
            item.gameObject.SetActive(false);
            if (originalParent == null)
            {
                originalParent = item.transform.parent;
            }
        }

        public static void Despawned(Component item, Transform originalParent)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != originalParent)
            {
                item.transform.SetParent(originalParent, false);
            }
        }
    }
}
