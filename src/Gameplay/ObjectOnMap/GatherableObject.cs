/*
 * Represents a map object that workers can gather resources from. On injection it builds its
 * gathering work from GatherResourceData and subscribes to that work's completion. Completion
 * destroys the GameObject and fires a signal that removes the matching map point by Id. Selection
 * and area-work membership set an _AreaWorkFill value, which one shared property block pushes to
 * every child MeshRenderer, while SetVisuallyValidState tints the materials directly. Subclasses
 * supply the gather animations and may override completion handling.
 */
using System;
using Core;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using UnityEngine;
using Zenject;

namespace Gameplay.ObjectOnMap
{
    public abstract class GatherableObject : ExtendedMonoBehavior, IAreaWorkable, ISelectable, IDisposable, IMarkableObject
    {
        /// <summary>
        /// The shader property ID is resolved once and shared by all instances, so each SetFloat
        /// call avoids a string lookup.
        /// </summary>
        private static readonly int AreaWorkFill = Shader.PropertyToID("_AreaWorkFill");
        public event Action<GatherableObject> OnDestroyedGatherable;

        public bool IsInAreaWork { get; private set; }
        public Markable Markable { get; private set; }
        
        /// <summary>
        /// Gathering counts as blocked while the object belongs to an area work, or while
        /// GatheringDisable is set from outside.
        /// </summary>
        public bool IsGatheringBlocked => IsInAreaWork || GatheringDisable;

        [SerializeField] protected Collider _myCollider;

        public GatherResourceData GatherResourceData;
        public bool GatheringDisable;

        [Inject]
        private SignalBus _signalBus;

        private AreaWork _areaWork;
        protected GatherResourcesWork _work;

        private UnityEngine.MaterialPropertyBlock _materialPropertyBlock;
        private MeshRenderer[] _renderers;

        private Color _defaultColor;

        public long Id;

        public AreaWork AreaWork
        {
            get { return _areaWork; }
            // Assigning null clears IsInAreaWork and any other value sets it, so the two always
            // agree.
            set
            {
                _areaWork = value;
                IsInAreaWork = value != null;
            }
        }

        protected virtual void Awake()
        {
            Markable = new Markable(this);
            _renderers = GetComponentsInChildren<MeshRenderer>();
            _materialPropertyBlock = new UnityEngine.MaterialPropertyBlock();

            // Only the first renderer's color is kept as the default, and SetVisuallyValidState
            // later restores that one color on every renderer.
            if (_renderers.Length > 0)
                _defaultColor = _renderers[0].sharedMaterial.color;
        }

        private GatherResourcesWork.Factory _factory;

        /// <summary>
        /// Zenject calls this after field injection, and InitWork reads GatherResourceData here, so
        /// that data must already be set on the component.
        /// </summary>
        [Inject]
        public void Constructor(GatherResourcesWork.Factory factory)
        {
            _factory = factory;
            InitWork();
        }

        private void InitWork()
        {
            _work = _factory.Create(GatherResourceData.GetWorkData());
            _work.Initialize(this);
            // Handlers run in subscription order: the overridable completion handler (Dispose by
            // default) runs first, then the map-data removal.
            _work.OnGatheringDone += OnGatheringDone;
            _work.OnGatheringDone += RemoveFromMapData;
        }

        protected virtual void OnGatheringDone()
        {
            Dispose();
        }

        private void RemoveFromMapData()
        {
            // Because it unsubscribes itself, the removal signal fires at most once per work, even
            // if the work reports completion again.
            _work.OnGatheringDone -= RemoveFromMapData;

            _signalBus.Fire(new MapEssentials.RemoveOsmObjectSignal(Id, MapEssentials.OsmObjectsTypes.OsmPoint));
        }

        public abstract void EnableGatherAnimation(Character worker);
        public abstract void DisableGatherAnimation(Character worker);

        public void Select()
        {
            SetFillVisualization(1f);
        }

        public void Deselect()
        {
            // While the object is in an area work, its fill stays visible after deselection, so it
            // still reads as marked.
            if (IsInAreaWork)
                return;

            HideMark();
        }

        public void Dispose()
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }

        public void SetVisuallyValidState(bool valid)
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                // This uses renderer.material, which in Unity gives each renderer its own material
                // instance, unlike the property block used for the fill.
                _renderers[i].material.color = valid ? _defaultColor : Color.red;
            }
        }

        public Work GetWork()
        {
            return _work;
        }

        protected void HideMark()
        {
            SetFillVisualization(0f);
        }

        private void SetFillVisualization(float value)
        {
            _materialPropertyBlock.SetFloat(AreaWorkFill, value);
            UpdateMaterialPropertyBlock();
        }

        private void UpdateMaterialPropertyBlock()
        {
            foreach (var renderer in _renderers)
            {
                // The Unity null check skips renderers that were destroyed after Awake collected
                // them.
                if (renderer)
                    renderer.SetPropertyBlock(_materialPropertyBlock);
            }
        }

        protected override void OnDestroy()
        {
            // Listeners are notified before the base teardown runs.
            OnDestroyedGatherable?.Invoke(this);
            base.OnDestroy();
        }

        protected void SetColliderState(bool colliderState)
        {
            _myCollider.enabled = colliderState;
        }
    }
}
