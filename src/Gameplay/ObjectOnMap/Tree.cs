/*
 * A gatherable tree that falls and disposes itself when gathered, and that can later regrow from
 * saved data. Its start rotation, position and scale come from the transform at injection, or from
 * IRegenerableMapObjectInfo when a saved state is loaded. Regrowth uses CanRegrow to test for
 * blockers around the start pose and LerpToScale to re-enable the collider and grow back; a scale
 * of zero disables the collider. Falling raises OnTreeFall and a TreeFallenSignal before the
 * animation starts.
 */
using System;
using System.Collections;
using Core.Configs;
using DG.Tweening;
using Gameplay.Signals;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Settings;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Gameplay.ObjectOnMap
{
    public class Tree : GatherableObject, IRegenerableMapObject, IRegenerableMapObjectInfo
    {
        [SerializeField]
        private GameObject _shadowBlob;
        
        /// <summary>
        /// Cleared after the fall animation, so subscribers are dropped before Dispose.
        /// </summary>
        public Action<Tree> OnTreeFall;
        public Quaternion StartRotation { get; private set; }
        public Vector3 StartPosition { get; private set; }
        public Vector3 StartLocalScale { get; private set; }
        public Vector3 CurrentLocalScale => _cachedTransform.localScale;
        public long ID => Id;
        
        private FallAnimConfig _fallAnimConfig;
        private FallAnimation _fallAnimation;
        private Transform _cachedTransform;
        
        private WaitForSeconds _waitForFall;
        private int _regrowBlockingLayer;

        [Inject]
        private SignalBus _signalBus;

        protected override void Awake()
        {
            base.Awake();
            // Only colliders on these layers can block regrowth in CanRegrow.
            _regrowBlockingLayer = LayerMask.GetMask(new[]
                {"Building", "Obstacle", "Wall", "Tower", "Gate", "Farmland"});
        }

        [Inject]
        public void Construct(FallAnimConfig fallAnimConfig,
            FallAnimation fallAnimation)
        {
            _fallAnimConfig = fallAnimConfig;
            _fallAnimation = fallAnimation;
            // Cached once, so each fall reuses the same wait object.
            _waitForFall = new WaitForSeconds(_fallAnimConfig.ModelStayTimeRTS);
            // With shadows off, the blob is shown in place of a real shadow.
            if (GameSettings.Instance.ShadowLevel == SettingLevel.Off)
            {
                _shadowBlob.SetActive(true);
            }
            
            _cachedTransform = transform;
            // The start pose is whatever the transform holds at injection; LoadCurrentState can
            // overwrite it later.
            SetStartValues(_cachedTransform.rotation, _cachedTransform.position, _cachedTransform.localScale);
        }
        
        private void SetStartValues(Quaternion startRotation, Vector3 startPosition, Vector3 startLocalScale)
        {
            StartRotation = startRotation;
            StartPosition = startPosition;
            StartLocalScale = startLocalScale;
        }

        public override void EnableGatherAnimation(Character worker)
        {
            worker.AnimationController.Chopping(true);
        }

        public override void DisableGatherAnimation(Character worker)
        {
            worker.AnimationController.Chopping(false);
        }

        protected override void OnGatheringDone()
        {
            StartFallingAnimation();
        }

        private void StartFallingAnimation()
        {
            HideMark();
            
            // Listeners and the signal fire before the animation, while the tree is still
            // standing.
            OnTreeFall?.Invoke(this);
            _signalBus.Fire(new TreeFallenSignal(this));

            StartCoroutine(DisableWithAnimation());
        }

        private IEnumerator DisableWithAnimation()
        {
            // Fall also takes the shadow blob; the tree then stays for the cached wait time before
            // being hidden.
            yield return _fallAnimation.Fall(gameObject, _shadowBlob);
            yield return _waitForFall;
            yield return _fallAnimation.Hide(gameObject);

            OnTreeFall = null;
            Dispose();
        }

        private void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            _cachedTransform.SetPositionAndRotation(position, rotation);
        }

        /// <summary>
        /// Restores the saved start pose and current scale; a saved scale of zero also turns the
        /// collider off.
        /// </summary>
        public void LoadCurrentState(IRegenerableMapObjectInfo info)
        {
            SetStartValues(info.StartRotation, info.StartPosition, info.StartLocalScale);
            SetCurrentLocalScale(info.CurrentLocalScale);
        }
        
        public void SetCurrentLocalScale(Vector3 scale)
        {
            _cachedTransform.localScale = scale;
            
            if (scale == Vector3.zero)
            {
                SetColliderState(false);
            }
        }

        /// <summary>
        /// Checks for blockers around the start pose. The box extents are the start scale plus
        /// 0.2 on every axis, and the tree's own collider is ignored. For example, a scale of
        /// (1,1,1) gives extents of (1.2,1.2,1.2).
        /// </summary>
        public bool CanRegrow()
        {
            const float fitScaleBoxYOffset = 0.2f;
            
            var pool = ArrayPool<Collider>.GetPool(2);
            var overlapColliders = pool.Spawn();
            var canRegrow = true;
            // Unity treats the size here as half extents, so a (1,1,1) start scale tests a box 2.4
            // units across on each axis. Any hit other than the tree's own collider blocks
            // regrowth.
            var objectsInNormalScale = Physics.OverlapBoxNonAlloc(StartPosition,
                StartLocalScale + new Vector3(fitScaleBoxYOffset, fitScaleBoxYOffset, fitScaleBoxYOffset),
                overlapColliders, StartRotation, _regrowBlockingLayer);
            
            for (int j = 0; j < objectsInNormalScale; j++)
            {
                if (overlapColliders[j] != _myCollider)
                {
                    canRegrow = false;
                    break;
                }
            }
            // The array goes back to the pool before returning, on both outcomes.
            pool.Despawn(overlapColliders);

            return canRegrow;
        }

        public void LerpToScale(Vector3 targetObjectScale)
        {
            // The collider is turned on before the scale tween starts, so it is active for the
            // whole one-second growth.
            SetColliderState(true);
            _cachedTransform.DOScale(targetObjectScale, 1);
        }

        /// <summary>
        /// Forwarded to the inherited _work.
        /// </summary>
        public void SetProfitAndTimeMultiplier(float profitMultiplier, float timeMultiplier)
        {
            _work.AssignTimeAndProfitToGatherScale(profitMultiplier, timeMultiplier);
        }
    }
}
