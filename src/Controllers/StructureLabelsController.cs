/*
 * Decides which POI map icons show their name labels. It tracks the icons reported as visible.
 * While the labels layer group is active and no expedition view has locked it, every name is shown
 * if there are fewer visible icons than the limit. Otherwise every visible name is hidden and only
 * the icons with the largest BuildingVolume are shown again. Turning the labels group off hides
 * the names of all created icons, and opening the expedition view hides the visible names until it
 * closes.
 */
using System;
using System.Collections.Generic;
using Core.Configs;
using Expedition;
using Gameplay.MapLayers;
using Gameplay.ObjectOnMap.POI;
using ScriptableObjectScripts.UI;
using UI.MapIcons;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class StructureLabelsController : IDisposable
    {
        private ViewLayersController     _viewLayersController;
        private PoiController         _poiController;
        /// <summary>
        /// The order is changed in place by the selection in SelectPoiToShow.
        /// </summary>
        private List<PoiMapIcon> _visiblePois = new List<PoiMapIcon>();
        private int                  _maxBuildingsToShow;

        /// <summary>
        /// A fixed buffer sized to the limit, reused and returned by SelectPoiToShow.
        /// </summary>
        private PoiMapIcon[] _poiToShow;

        private bool _locked;

        [Inject]
        private void Construct(ViewLayersConfig       viewLayersConfig, 
                               ViewLayersController   viewLayersController,
                               PoiController         poiController)
        {
            _maxBuildingsToShow = viewLayersConfig.MaxBuildingNamesToShow;

            _viewLayersController =  viewLayersController;
            _viewLayersController.OnLayersUpdated += HandleLayersChanged;

            _poiController     = poiController;
            _poiToShow         = new PoiMapIcon[_maxBuildingsToShow];
            ExpeditionView.OnActiveChanged += OnExpeditionStateChanged;
        }

        private void OnExpeditionStateChanged(bool changed)
        {
            _locked = changed;
            // When locked, each visible name is hidden. When unlocked, the visibility update runs
            // for each visible icon.
            for (int i = 0; i < _visiblePois.Count; i++)
            {
                if (_locked)
                {
                    _visiblePois[i].HidePoiName();
                }
                else
                {
                    UpdateLabelsVisibility();
                }
            }
        }

        public void Dispose()
        {
            _viewLayersController.OnLayersUpdated -= HandleLayersChanged;
            ExpeditionView.OnActiveChanged -= OnExpeditionStateChanged;
        }

        private void HandleLayersChanged(ViewLayersData viewLayersData)
        {
            // While locked, layer changes are ignored, including the hiding ones.
            if (_locked) return;
            if (viewLayersData
                .IsLayerGroupActive(ViewLayerGroupId.LabelsGroup))
            {
                UpdateLabelsVisibility();
            }
            else
            {
                HideAllLabels();
            }
        }

        public void HandlePoiBecameVisible(PoiMapIcon poiMapIcon)
        {
            // List.Add accepts the same icon twice, and Remove takes out only one occurrence.
            _visiblePois.Add(poiMapIcon);

            UpdateLabelsVisibility();
        }

        public void HandlePoiBecameInvisible(PoiMapIcon poiMapIcon)
        {
            _visiblePois.Remove(poiMapIcon);

            UpdateLabelsVisibility();
        }

        private void HideAllLabels()
        {
            for (int i = 0; i < _poiController.CreatedPoiIcons.Count; i++)
            {
                _poiController.CreatedPoiIcons[i].HidePoiName();
            }
        }

        private void UpdateLabelsVisibility()
        {
            if (_locked)
                return;
            if (!CouldShowAndUpdateNames())
                return;
            
            // The test is strict, so a count equal to the limit goes through selection, which then
            // picks all of them.
            if (_visiblePois.Count < _maxBuildingsToShow)
            {
                foreach (PoiMapIcon building in _visiblePois)
                {
                    building.ShowPoiName();
                }
            }
            else
            {
                foreach (var building in _visiblePois)
                {
                    building.HidePoiName();
                }

                foreach (var building in SelectPoiToShow())
                {
                    building.ShowPoiName();
                }
            }
        }

        private PoiMapIcon[] SelectPoiToShow()
        {
            int startElementIndex = 0;

            // A partial selection sort: each pass finds the largest volume from startElementIndex
            // on, copies it into the buffer and swaps it forward. For example, volumes [5,9,2]
            // with a limit of 2 become [9,5,2], and the buffer holds 9 and 5.
            for (int i = 0; i < _maxBuildingsToShow; i++)
            {
                int maxElementIndex   = startElementIndex;
                // Because the test is strict and starts from 0, the element at startElementIndex
                // is taken when no remaining volume is above zero.
                float maxElementValue = 0;

                // Indexing assumes at least as many visible icons as the limit, which the caller's
                // else branch ensures.
                for (int j = startElementIndex; j < _visiblePois.Count; j++)
                {
                    if (_visiblePois[j].BuildingVolume > maxElementValue)
                    {
                        maxElementIndex = j;
                        maxElementValue = _visiblePois[j].BuildingVolume;
                    }
                }

                _poiToShow[startElementIndex] = _visiblePois[maxElementIndex];
                Swap(startElementIndex, maxElementIndex);
                startElementIndex++;
            }

            return _poiToShow;
        }

        private void Swap(int startElementIndex, int maxElementIndex) =>
            (_visiblePois[startElementIndex], _visiblePois[maxElementIndex]) =
            (_visiblePois[maxElementIndex], _visiblePois[startElementIndex]);

        private bool CouldShowAndUpdateNames()
        {
            // Reads the static layer data and not an event argument.
            return ViewLayersController.ViewLayersData
                       .IsLayerGroupActive(ViewLayerGroupId.LabelsGroup);
        }
    }
}
