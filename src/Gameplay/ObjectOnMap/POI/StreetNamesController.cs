/*
 * Shows the street name labels only while the labels view layer is active. Once the map has
 * generated, the labels' parent object is looked up, hidden, then set from the current layers;
 * later layer updates toggle it. Before generation, or when no parent is found, layer changes do
 * nothing. Dispose removes both subscriptions.
 */
using System;
using JetBrains.Annotations;
using MapEssentials;
using MapOperator.Runtime.Generators;
using UnityEngine;
using Gameplay.MapLayers;
using Utilities;
using ViewLayersController = Gameplay.MapLayers.ViewLayersController;

namespace Gameplay.ObjectOnMap.POI
{
    [UsedImplicitly]
    public class StreetNamesController : IDisposable
    {
        private readonly Map _map;
        private readonly ViewLayersController _viewLayersController;

        private GameObject _streetNamesParent;

        public StreetNamesController(Map map, MapLayers.ViewLayersController viewLayersController)
        {
            _map = map;
            _map.OnGenerated += OnMapGenerated;

            _viewLayersController = viewLayersController;
            _viewLayersController.OnLayersUpdated += OnLayersChange;
        }

        public void Dispose()
        {
            _map.OnGenerated -= OnMapGenerated;
            _viewLayersController.OnLayersUpdated -= OnLayersChange;
        }

        /// <summary>
        /// Hiding first and then applying the current layers keeps labels off unless the labels
        /// layer is already on.
        /// </summary>
        private void OnMapGenerated(Map map)
        {
            _streetNamesParent = MapObjectsUtils.GetMapObjectsParent<StreetName>();
            
            if (_streetNamesParent != null)
            {
                _streetNamesParent.SetActive(false);
                OnLayersChange(ViewLayersController.ViewLayersData);
            }
        }

        private void OnLayersChange(ViewLayersData viewLayersData)
        {
            if (_streetNamesParent != null)
            {
                _streetNamesParent.SetActive(viewLayersData.IsSpecificLayerActive(SpecificViewLayerType.LabelsLayer));
            }
        }
    }
}
