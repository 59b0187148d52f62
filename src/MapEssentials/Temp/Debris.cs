/*
 * Gatherable debris that plays the worker's digging animation while it is gathered. It exposes a
 * rectangle built from its XZ position for spatial indexing, and it grows its scale as a progress
 * value rises. Init sets the base scale, which SetGrowthProgress later multiplies.
 */
using Gameplay.ObjectOnMap;
using Gameplay.Units.Characters;
using MapOperator.Runtime.Utils.Collections;
using MapOperator.Runtime.Utils.Extensions;
using RBush;
using UnityEngine;
using Zenject;

namespace MapEssentials.Temp
{
    public class Debris : GatherableObject, IBoundingBoxUser, ISpatialData
    {
        public class Factory : PlaceholderFactory<Debris>
        {
        }

        /// <summary>
        /// Uses Unity's instance ID while the base Id is still 0.
        /// </summary>
        public override long Id => base.Id != 0 ? base.Id : GetInstanceID();
        
        private float _startingScale;
        private float _startingProgress;

        private Rect _aabb;
        public Rect AABB => _aabb;
        
        public override void EnableGatherAnimation(Character worker) {
            worker.AnimationController.Digging(true);
        }

        public override void DisableGatherAnimation(Character worker) {
            worker.AnimationController.Digging(false);
        }
        
        /// <summary>
        /// The rectangle is only updated here, so call this again after the debris moves.
        /// </summary>
        public void UpdateAABB()
        {
            _aabb = transform.position.ToVector2XZ().FromPosition(1f);
        }
        
        public void Init(float scale)
        {
            transform.localScale = new Vector3(scale, scale, scale);
            _startingScale = scale;
        }
        
        public void SetGrowthProgress(float progress, bool isInitialValue = false)
        {
            if (isInitialValue) _startingProgress = progress;
            
            // Progress counts from the value given with isInitialValue, so growth starts at zero
            // from that point.
            progress -= _startingProgress;
            // Width and depth ease out while height grows linearly. With starting scale 1 and
            // relative progress 0.5, x = 1 - 0.5² = 0.75, giving scale (0.75, 0.5, 0.75).
            var x = 1f - ((1f - (progress * this._startingScale)) * (1f - (progress * this._startingScale)));
            transform.localScale = new Vector3(x, progress, x) * this._startingScale;
        }
    }
}
