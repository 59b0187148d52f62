/*
 * Base behaviour for map icons whose visibility follows the level of detail, the active view
 * layers and any extra show conditions. Inject subscribes to LOD changes and, when
 * useOnLayerChange is set, to ViewLayersData signals; OnDestroy undoes both and then raises
 * OnMapIconDestroyed. Each change updates a zoom flag or a layer flag. RefreshState combines those
 * flags with the registered conditions to toggle the GameObject and raise ActiveStateChanged.
 * Initialize places and parents the icon and records its starting position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Core.Icons;
using Gameplay.LevelOfDetail;
using Gameplay.MapLayers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using Zenject;

namespace UI.MapIcons
{
    public class MapIcon : MonoBehaviour
    {
        #region Variables
        
        /// <summary>
        /// Raised last in OnDestroy, after both unsubscriptions.
        /// </summary>
        public Action<MapIcon> OnMapIconDestroyed;
        
        [SerializeField] protected SpriteRenderer spriteRenderer;
        [SerializeField] protected Billboard _billboard;
        
        // At this zoom level or higher, this map icon will be activated
        private float _deactivateOnLodLevel;
        
        [SerializeField] protected List<SpecificViewLayerType> iconSpecificLayerTypes;

        /// <summary>
        /// Conditions are only ever added. Any one of them returning false hides the icon, whatever
        /// the layer and zoom say.
        /// </summary>
        private List<Func<bool>> _conditionToShow = new List<Func<bool>>();

        protected SignalBus _signalBus;

        private OnLodChangeSignal _onLodChangeSignal;
        
        [SerializeField] private bool useOnLayerChange = true;
        [SerializeField] private bool includeLayer = true;
        /// <summary>
        /// Both flags start true, so until the first update the icon counts as being in zoom and on
        /// a visible layer.
        /// </summary>
        protected bool _inCorrectZoom = true;
        public bool IsSpecificLayerActivated = true;
        
        protected Vector3 _defultPos;
        public Sprite BaseSprite { get; private set; }

        public Billboard Billboard => _billboard;

        public virtual Color IconColor => Color.black;
        
        #endregion

        #region MonoBehaviourMethods

        public event Action<MapIcon, bool> ActiveStateChanged;
        
        /// <summary>
        ///     Injection method for MapIcon.
        /// </summary>
        /// <param name="signalBus"></param>
        /// <param name="onLodChangeSignal"></param>
        [Inject]
        public void Inject(SignalBus signalBus, OnLodChangeSignal onLodChangeSignal)
        {
            _signalBus = signalBus;
            _onLodChangeSignal = onLodChangeSignal;
            
            // OnDestroy dereferences both injected fields, so Inject must have run before the icon
            // is destroyed.
            _onLodChangeSignal.OnLodChange += OnLodChanged;

            if (useOnLayerChange)
            {
                signalBus.Subscribe<ViewLayersData>(OnLayersChange);
            }
        }
        
        public void Initialize(Sprite sprite, Vector3 position, Transform parent)
        {
            // The parent is set first so that the world position assigned next is the final one
            // under the new parent.
            transform.SetParent(parent);
            
            Initialize(sprite, position);
        }
        
        public void Initialize(Sprite sprite, Vector3 position)
        {
            transform.position = position;
            _defultPos = position;

            // A null sprite keeps whatever the renderer already shows. The billboard is refreshed
            // either way.
            if (sprite != null)
            {
                SetIcon(sprite);
            }
            
            Billboard.Refresh();
        }

        public virtual void Start()
        {
            // Start pulls the current LOD and layer state, so icons created after the last signal
            // still begin in the right state. Only the layer path calls RefreshState.
            OnLodChanged(LodController.CurrentLodLevel);
            if (useOnLayerChange)
            {
                OnLayersChange(ViewLayersController.ViewLayersData);
            }
        }

        /// <summary>
        /// Only updates the flag; the GameObject changes on the next RefreshState. With the default
        /// threshold of 0 and LOD 2, 0 &lt;= 2 gives true.
        /// </summary>
        public void OnLodChanged(int lodLevel) => _inCorrectZoom = _deactivateOnLodLevel <= lodLevel;

        protected virtual void OnLayersChange(ViewLayersData viewLayersData)
        {
            MarkWhetherActiveLayerIsIconVisibleLayer(viewLayersData);

            RefreshState();
        }
        
        public void DeactivateOnLodLevel(float lodLevel)
        {
            _deactivateOnLodLevel = lodLevel;
            OnLodChanged(LodController.CurrentLodLevel);
        }

        /// <summary>
        /// Recomputes both flags from the static controllers and applies them at once, without
        /// waiting for a signal.
        /// </summary>
        public void RefreshActivationState()
        {
            MarkWhetherActiveLayerIsIconVisibleLayer(ViewLayersController.ViewLayersData);
            _inCorrectZoom = _deactivateOnLodLevel <= LodController.CurrentLodLevel;

            RefreshState();
        }        

        public void AddConditionToShow(Func<bool> condition)
        {
            _conditionToShow.Add(condition);
        }

        #endregion

        protected virtual void RefreshState()
        {
            // Checks run in order: conditions, then layer (only when includeLayer is set), then
            // zoom. The first one that fails deactivates the icon.
            if (_conditionToShow.Any(c => !c.Invoke()))
            {
                SetActivateState(false);
                return;
            }

            if (!IsSpecificLayerActivated && includeLayer)
            {
                SetActivateState(false);
                return;
            }

            if (!_inCorrectZoom)
            {
                SetActivateState(false);
                return;
            }

            SetActivateState(true);
        }
        
        private void MarkWhetherActiveLayerIsIconVisibleLayer(ViewLayersData viewLayersData)
        {
            // The icon counts as on a visible layer if any of its listed layer types is active. An
            // empty list gives false.
            foreach (SpecificViewLayerType iconSpecificLayerType in iconSpecificLayerTypes)
            {
                if (viewLayersData.IsSpecificLayerActive(iconSpecificLayerType))
                {
                    IsSpecificLayerActivated = true;
                    return;
                }
            }

            IsSpecificLayerActivated = false;
        }

        protected virtual void OnDestroy()
        {
            if (useOnLayerChange)
            {
                _signalBus.Unsubscribe<ViewLayersData>(OnLayersChange);
            }

            _onLodChangeSignal.OnLodChange -= OnLodChanged;
            

            OnMapIconDestroyed?.Invoke(this);
        }

        public virtual void SetIcon(Sprite sprite)
        {
            spriteRenderer.sprite = sprite;
            spriteRenderer.color = Color.white;
            BaseSprite = sprite;
        }

        public virtual void SetActivateState(bool active)
        {
            if (gameObject == null)
            {
                return;
            }

            gameObject.SetActive(active);
            
            // Raised on every call, even when the active state did not change.
            ActiveStateChanged?.Invoke(this, active);
        }

        public virtual void SetActive(bool active)
        {
        }
        
        private void OnValidate()
        {
        }
    }
}
