/*
 * Instantiates the open-layers button and links it with ViewLayersController in both directions.
 * Player clicks on group buttons become group layer status changes unless the controller blocks
 * player changes. Controller updates push the new status back into the buttons. SetReferences must
 * come before Init, because Init hands the controller and signal bus to the button, and Dispose
 * removes both subscriptions.
 */
using Gameplay.MapLayers;
using ScriptableObjectScripts.UI;
using System;
using UI.ViewLayers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UnityObject = UnityEngine.Object;

namespace UI
{
    public class LayerInterfaceWindow : IDisposable
    {
        private ViewLayersController _layersController;
        private SignalBus _signalBus;

        public OpenLayersButton OpenLayersButton { get; private set; }
        public ViewLayerGroupButton ScavengeGroupButton { get; private set; }
        public Button CameraButton { get; private set; }

        public void SetReferences(ViewLayersController layersController, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _layersController = layersController;
            // OnLayersChange uses OpenLayersButton, so Init has to run before the controller
            // raises its first update.
            _layersController.OnLayersUpdated += OnLayersChange;
        }

        internal void Init(LayersMenuView layersMenuView, Transform poiCanvasParent)
        {
            OpenLayersButton = UnityObject.Instantiate(layersMenuView.OpenLayersButtonPrefab, poiCanvasParent)
                .GetComponent<OpenLayersButton>();
            OpenLayersButton.Construct(_layersController, _signalBus);
            OpenLayersButton.OnGroupButtonClicked += HandleGroupButtonClicked;
            // Keeps the scavenge group button for outside callers.
            ScavengeGroupButton = OpenLayersButton.GetButton(ViewLayerGroupId.ScavengeGroup);
        }

        public void Dispose()
        {
            // Init may never have run, so the button can still be null here.
            if (OpenLayersButton != null)
                OpenLayersButton.OnGroupButtonClicked -= HandleGroupButtonClicked;
            _layersController.OnLayersUpdated -= OnLayersChange;
        }

        private void OnLayersChange(ViewLayersData viewLayersData)
        {
            OpenLayersButton.SetStatusToGroupButtons(viewLayersData);
        }
        
        private void HandleGroupButtonClicked(ViewLayerGroup group, bool status)
        {
            // When blocked, the click is dropped and the layer state stays as the controller has
            // it.
            if (_layersController.IsBlockForPlayerChanging)
                return;

            _layersController.SetGroupLayerStatus(group.ViewLayerGroupId, status);
        }
    }
}
