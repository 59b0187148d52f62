/*
 * Spawns billboard stacks from the pool and despawns them once they are emptied and no longer
 * Static. A stack's OnEmpty call adds it to a pending list, and every spawn and every OnEmpty
 * sweeps that list, keeping Static stacks for a later sweep.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Gameplay.Core.Icons
{
    /// <summary>
    /// Hands out billboard stacks from their pool. A stack goes back once it has emptied and its
    /// owner has unpinned it (Static false).
    /// </summary>
    [UsedImplicitly]
    public class BillboardsPoolManager
    {
        private readonly BillboardsStack.Pool _stacksPool;
        private readonly List<BillboardsStack> _emptied = new List<BillboardsStack>();

        public BillboardsPoolManager(BillboardsStack.Pool stacksPool)
        {
            _stacksPool = stacksPool;
        }

        public BillboardsStack SpawnStack()
        {
            ReleaseUnpinned();
            BillboardsStack stack = _stacksPool.Spawn();
            stack.OnEmpty += OnStackEmpty;
            return stack;
        }

        private void OnStackEmpty(BillboardsStack stack)
        {
            if (!_emptied.Contains(stack))
            {
                _emptied.Add(stack);
            }

            ReleaseUnpinned();
        }

        private void ReleaseUnpinned()
        {
            // Walks backwards so RemoveAt leaves the indices still to visit in place.
            for (int i = _emptied.Count - 1; i >= 0; i--)
            {
                BillboardsStack stack = _emptied[i];
                // A destroyed stack fails this Unity null check, so it is dropped from the list
                // without being despawned.
                if (stack && stack.Static)
                {
                    continue;
                }

                _emptied.RemoveAt(i);
                if (stack)
                {
                    stack.OnEmpty -= OnStackEmpty;
                    _stacksPool.Despawn(stack);
                }
            }
        }
    }
}
