/*
 * A plain event wrapper that passes the new detail level to each subscriber.
 */
using UnityEngine.Events;

namespace Gameplay.LevelOfDetail
{
    public class OnLodChangeSignal
    {
        public event UnityAction<int> OnLodChange;

        public void Fire(int lod)
        {
            OnLodChange?.Invoke(lod);
        }
    }
}
