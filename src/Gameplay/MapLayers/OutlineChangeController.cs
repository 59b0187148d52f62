/*
 * Sets the global shader float StructuresHighlight from the view-layer state. The constructor
 * starts it at 0 and subscribes to the layers controller's update event. Each update writes 0
 * while the outlines layer is active and 1 otherwise. Dispose must be called to drop the
 * subscription.
 */
using System;
using UnityEngine;

namespace Gameplay.MapLayers
{
    public class OutlineChangeController : IDisposable
    {
        private static readonly int StructuresHighlight = Shader.PropertyToID("StructuresHighlight");
        
        private readonly ViewLayersController _viewLayersController;

        public OutlineChangeController(ViewLayersController viewLayersController)
        {
            _viewLayersController = viewLayersController;
            _viewLayersController.OnLayersUpdated += OnLayerChanged;
            Shader.SetGlobalFloat(StructuresHighlight, 0);
        }
        
        public void Dispose()
        {
            _viewLayersController.OnLayersUpdated -= OnLayerChanged;
        }

        private void OnLayerChanged(ViewLayersData viewLayersData)
        {
            bool isOutlineLayerEnabled = viewLayersData.IsSpecificLayerActive(SpecificViewLayerType.OutlinesLayer);
            // The value is inverted: an active outlines layer gives 0 and an inactive one gives 1.
            Shader.SetGlobalFloat(StructuresHighlight, isOutlineLayerEnabled ? 0 : 1);
        }
    }
}
