/*
 * Lays out the icons that share one map spot in a centred horizontal row. The spacing depends on
 * camera zoom and on whether the pointer is over the group, and sprite order keeps one icon in
 * front. Construct wires each icon's tooltip mouse events and active-state changes, the expedition
 * view toggle, camera zoom and the expand trigger; Clear and OnDestroyExplicitly remove these
 * subscriptions. _activeIcons holds only the active icons, in the same relative order as
 * _mapIcons, and both the layout and the expand collider are computed from it. Expansion is
 * blocked while _lockExpand is set, which follows the expedition view unless SetExpeditionMode has
 * fixed it.
 */
using System;
using System.Collections.Generic;
using Cameras;
using Core;
using DG.Tweening;
using Expedition;
using JetBrains.Annotations;
using Zenject;
using UnityEngine;
using UI.Tooltips;

namespace UI.MapIcons
{
    public class PoisViewController : ExtendedMonoBehavior
    {
        [SerializeField] private PoisExpandTrigger _poisExpandTrigger;
        [SerializeField] private PoisViewSettings viewSettings;
        [SerializeField] private PoiTooltipTrigger tooltipTrigger;

        /// <summary>
        /// Index-aligned with _mapIcons as it was at Construct time.
        /// </summary>
        private IMapIconOrderChanger[] _mapIconsChangers;
        private IMapIconOrderChanger _inFrontMapIcon;
        private GameCamera _gameCamera;
        private List<PoiMapIcon> _mapIcons;
        /// <summary>
        /// A subset of _mapIcons in the same relative order; the layout positions follow this
        /// order.
        /// </summary>
        private List<PoiMapIcon> _activeIcons = new List<PoiMapIcon>();
        /// <summary>
        /// The spacing last derived from zoom; it stays 0 until GameCamera_OnZoomChange sets it.
        /// </summary>
        private float _currentOffset;
        private bool _expanded;
        /// <summary>
        /// True while every icon renderer is shown because of zoom; StartExpand does nothing in
        /// that state.
        /// </summary>
        private bool _iconsRenderersEnabled;
        private bool _isExpeditionModeSet;
        private bool _lockExpand;


        public void Construct(List<PoiMapIcon> mapIcons)
        {
            _mapIcons = mapIcons;
            SetIconsDefaultPositions();

            _mapIconsChangers = new IMapIconOrderChanger[mapIcons.Count];
            for (int i = 0; i < mapIcons.Count; i++)
            {
                // Turns off each icon's own sorting group so the order changers alone decide which
                // icon is drawn in front.
                mapIcons[i].SetSortingGroupState(false);
                _mapIconsChangers[i] = mapIcons[i].IconOrderChanger;
                mapIcons[i].PoiTooltipTrigger.MouseEnter += PoiTooltipTrigger_MouseEnter;
                mapIcons[i].PoiTooltipTrigger.MouseExit += PoiTooltipTrigger_MouseExit;
                mapIcons[i].ActiveStateChanged += OnPoiIconActiveStateChanged;
            }

            // Every icon starts out counted as active.
            _activeIcons.AddRange(mapIcons);

            SetMapIconOrder();

            ExpeditionView.OnActiveChanged += OnExpeditionStateChanged;

            _gameCamera = Cameras.GameCamera.Active;
            _gameCamera.OnZoomChange += OnZoomChange;

            _poisExpandTrigger.PointerEntered += StartExpand;
            _poisExpandTrigger.PointerExited += StopExpand;

            UpdateExpandCollider();
        }

        /// <summary>
        /// Inserts a newly active icon before the first active icon that comes later in _mapIcons.
        /// For example, with _mapIcons [A,B,C] and active [A,C], B has index 1; A has 0 and C has
        /// 2, so B goes in at 1, giving [A,B,C]. Icons not in _mapIcons are appended.
        /// </summary>
        private void OnPoiIconActiveStateChanged(MapIcon icon, bool activeState)
        {
            var poiIcon = icon as PoiMapIcon;

            if (activeState && !_activeIcons.Contains(poiIcon))
            {
                if (_mapIcons.Contains(poiIcon))
                {
                    int index = _mapIcons.IndexOf(poiIcon);
                    bool isSettled = false;

                    for (int i = 0; i < _activeIcons.Count; i++)
                    {
                        int activeIndex = _mapIcons.IndexOf(_activeIcons[i]);
                        if (index < activeIndex)
                        {
                            _activeIcons.Insert(i, poiIcon);
                            isSettled = true;
                            break;
                        }
                    }

                    if (!isSettled)
                    {
                        _activeIcons.Add(poiIcon);
                    }
                }
                else
                {
                    _activeIcons.Add(poiIcon);
                }

                // Re-centres the row with the zoom offset so the spacing stays even after the
                // insert.
                SetIconsCenteredPosition(_currentOffset);
                
                return;
            }

            if (!activeState && _activeIcons.Contains(poiIcon))
            {
                _activeIcons.Remove(poiIcon);
                SetIconsCenteredPosition(_currentOffset);
            }
        }

        public void SetExpeditionMode(bool state)
        {
            _isExpeditionModeSet = state;
            // Expedition mode unlocks expanding and, in OnExpeditionStateChanged, stops the
            // expedition view from changing the lock; passing false locks it and lets those events
            // apply again.
            _lockExpand = !state;
        }

        private void PoiTooltipTrigger_MouseEnter()
        {
            StartExpand();
        }

        private void PoiTooltipTrigger_MouseExit()
        {
            StopExpand();
        }

        private void OnExpeditionStateChanged(bool changed)
        {
            if (_isExpeditionModeSet)
            {
                return;
            }
            
            // Expanding is locked while the expedition view is active.
            _lockExpand = changed;
        }

        private void OnZoomChange(float zoom)
        {
            if (_mapIcons == null || _mapIcons.Count == 0)
            {
                return;
            }
            
            // While locked, zoom changes update neither the offset nor the renderers nor the
            // collider.
            if (_lockExpand)
            {
                return;
            }

            var normalizedZoom = _gameCamera.NormalizedGameZoom2();

            GameCamera_OnZoomChange(normalizedZoom);
            HandleIconRenderersOnZoomChange(normalizedZoom);

            UpdateExpandCollider();
        }

        private void SetIconsDefaultPositions()
        {
            SetIconsCenteredPosition(viewSettings.IconsOffset);
        }

        private void UpdateExpandCollider()
        {
            if (_mapIcons == null || _mapIcons.Count == 0)
            {
                return;
            }

            if (_activeIcons.Count == 0)
            {
                return;
            }

            // The collider is centred between the first and last active sprites and is twice as
            // wide as their distance. For example, sprites at x = -1 and x = 1 give a centre of 0
            // and a width of 4.
            var firstPos = _activeIcons[0].IconSpriteRenderer.gameObject.transform.position;
            var lastPos = _activeIcons[_activeIcons.Count - 1].IconSpriteRenderer.gameObject.transform.position;

            var sumPos = lastPos + firstPos;
            var newTriggerPos = sumPos / 2;

            var triggerTransform = _poisExpandTrigger.BoxCollider.transform;
            triggerTransform.position = newTriggerPos;
            triggerTransform.rotation = _activeIcons[0].transform.rotation;
            _poisExpandTrigger.BoxCollider.size =
                new Vector3((lastPos - firstPos).magnitude * 2, _activeIcons[0].transform.localScale.y * 2, 1f);
        }

        private void GameCamera_OnZoomChange(float normalizedZoom)
        {
            if (_mapIcons.Count <= 1)
            {
                return;
            }

            if (_activeIcons.Count <= 1)
            {
                return;
            }

            // Below the min threshold the full IconsOffset is used; between the thresholds it
            // shrinks as (1 - zoom), so zoom 0.4 with an offset of 2 gives 1.2; at or above the
            // max the previous offset is kept.
            if (normalizedZoom < viewSettings.MinExpandTreshold)
            {
                _currentOffset = viewSettings.IconsOffset;
            }
            else if (normalizedZoom < viewSettings.MaxExpandTreshold)
            {
                _currentOffset = (1 - normalizedZoom) * viewSettings.IconsOffset;
            }

            SetIconsCenteredPosition(_currentOffset);
        }

        /// <summary>
        /// Set icons positions depending on offset and amount of active icons
        /// </summary>
        private void SetIconsCenteredPosition(float offset)
        {
            var amount = _activeIcons.Count;

            // An even count puts icons at ±offset/2, ±3·offset/2 and so on; an odd count places
            // the centre icon at 0. Four icons with offset 2 land at -3, -1, 1 and 3; three land
            // at -2, 0 and 2.
            var isPairAmount = amount % 2 == 0;
            var centerIndex = amount / 2;



            var halfOffset = offset / 2f;

            for (int i = 0; i < amount; i++)
            {
                var posX = 0f;

                if (isPairAmount)
                {
                    posX = -((centerIndex - i) * offset - halfOffset);
                }
                else
                {
                    if (i < centerIndex)
                    {
                        posX = -(centerIndex - i) * offset;
                    }
                    else if (i > centerIndex)
                    {
                        posX = ((i - centerIndex) * offset);
                    }
                }

                SetIconOffsetPosition(i, posX);
            }
        }

        private void SetIconOffsetPosition(int index, float offset)
        {
            // Animates with DOTween over IconsExpandDuration, so positions change smoothly rather
            // than jumping.
            _activeIcons[index].GraphicParent.DOLocalMoveX(offset, viewSettings.IconsExpandDuration);
        }

        private void StartExpand()
        {
            if (_lockExpand)
            {
                return;
            }
            
            // When zoom already shows every renderer, the hover expansion is skipped.
            if (_iconsRenderersEnabled)
                return;

            if (_expanded)
                return;

            _expanded = true;

            if (_isExpeditionModeSet)
            {
                // Expedition mode spreads the row by ExpeditionIconsOffset on hover and returns to
                // IconsOffset on exit, not to the zoom-derived offset.
                SetIconsCenteredPosition(viewSettings.ExpeditionIconsOffset);
            }
            else
            {
                SetIconsCenteredPosition(viewSettings.IconsOffset);
            }

            if (viewSettings.UseSorting)
            {
                EnableIconRenderers();
            }
        }

        private void StopExpand()
        {
            if (!_expanded)
                return;

            if (_isExpeditionModeSet)
            {
                SetIconsCenteredPosition(viewSettings.IconsOffset);
            }
            else
            {
                SetIconsCenteredPosition(_currentOffset);
            }

            if (viewSettings.UseSorting)
            {
                DisableIconRenderers();
            }
            // The flag is cleared last, so StartExpand can run again only after the layout has
            // been restored.
            _expanded = false;
        }

        private void SetMapIconOrder()
        {
            for (int i = 0; i < _mapIconsChangers.Length; i++)
            {
                // Orders go 0, -2, -4 and so on by index. With sorting, only index 0 is flagged as
                // first; without it, every icon is flagged, so the last one ends up as
                // _inFrontMapIcon.
                var firstIcon = !viewSettings.UseSorting || i == 0;
                _mapIconsChangers[i].SetDefaultOrder(-i * 2, firstIcon);
                if (firstIcon)
                {
                    _inFrontMapIcon = _mapIconsChangers[i];
                }
            }
        }

        private void HandleIconRenderersOnZoomChange(float normalizedZoom)
        {
            if (!viewSettings.UseSorting)
            {
                return;
            }
            
            // At or below ShowAllIcons every renderer is shown; above it all but the front icon
            // are hidden. The flag checks keep the switch from repeating on every zoom event.
            if (normalizedZoom <= viewSettings.ShowAllIcons && !_iconsRenderersEnabled)
            {
                EnableIconRenderers();
            }
            else if (normalizedZoom > viewSettings.ShowAllIcons && _iconsRenderersEnabled)
            {
                DisableIconRenderers();
            }
        }
        private void EnableIconRenderers()
        {
            if (_iconsRenderersEnabled)
            {
                return;
            }
            
            _iconsRenderersEnabled = true;
            foreach (var iconsChanger in _mapIconsChangers)
            {
                iconsChanger.ShowIcon();
                iconsChanger.ResetOrder();
            }
        }
        private void DisableIconRenderers()
        {
            if (!_iconsRenderersEnabled)
            {
                return;
            }
            
            _iconsRenderersEnabled = false;
            foreach (var iconsChanger in _mapIconsChangers)
            {
                // The front icon stays visible, so the spot always shows one icon.
                if (iconsChanger != _inFrontMapIcon)
                {
                    iconsChanger.HideIcon();
                }
            }
        }

        public void RemoveIcon(PoiMapIcon poiMapIcon)
        {
            // The list is shared with PoisIconContainer, which removes the icon only after this
            // call, so the count still includes it here.
            var index = _mapIcons.IndexOf(poiMapIcon);
            var mapIcon = _mapIcons[index];
            if (mapIcon == null)
            {
                return;
            }
            
            mapIcon.PoiTooltipTrigger.MouseEnter -= PoiTooltipTrigger_MouseEnter;
            mapIcon.PoiTooltipTrigger.MouseExit -= PoiTooltipTrigger_MouseExit;
            mapIcon.ActiveStateChanged -= OnPoiIconActiveStateChanged;
            
            // Drops the icon from the active set and re-centres the remaining ones.
            OnPoiIconActiveStateChanged(mapIcon, false);

            // When other icons remain, the controller keeps running; only the last icon triggers
            // the full teardown.
            if (_mapIcons.Count > 1)
            {
                return;
            }
            
            Clear();
            // Removes the camera zoom subscription, which Clear does not touch.
            OnDestroyExplicitly();
        }

        private void Clear()
        {
            _poisExpandTrigger.PointerEntered -= StartExpand;
            _poisExpandTrigger.PointerExited -= StopExpand;

            ExpeditionView.OnActiveChanged -= OnExpeditionStateChanged;

            if (_mapIcons != null)
            {
                if (_mapIcons.Count > 0)
                {
                    for (int i = 0; i < _mapIcons.Count; i++)
                    {
                        _mapIcons[i].PoiTooltipTrigger.MouseEnter -= PoiTooltipTrigger_MouseEnter;
                        _mapIcons[i].PoiTooltipTrigger.MouseExit -= PoiTooltipTrigger_MouseExit;
                        _mapIcons[i].ActiveStateChanged -= OnPoiIconActiveStateChanged;
                    }
                }
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clear removes the trigger, expedition and per-icon subscriptions when the GameObject
            // is destroyed.
            Clear();
        }

        
        protected override void OnDestroyExplicitly()
        {
            _gameCamera.OnZoomChange -= OnZoomChange;
        }
        
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<PoisViewController>
        {
        }
    }
}
