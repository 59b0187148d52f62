/*
 * Turns the POI mode object on only while the scavenge layer group is active, updating it each
 * time the injected layers controller reports a change.
 */
using Core.Configs;
using Gameplay.MapLayers;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class MapViewModesController : MonoBehaviour
    {
        [SerializeField]
        private GameObject poiMode;
        
        private ViewLayersController _viewLayersController;
        
        [Inject]
        public void InitLayersController(ViewLayersController viewLayersController)
        {
            _viewLayersController = viewLayersController;
            // No state is set at injection time, so the object keeps its scene state until the
            // first layer update.
            _viewLayersController.OnLayersUpdated += OnLayersChange;
        }

        private void OnDestroy()
        {
            _viewLayersController.OnLayersUpdated -= OnLayersChange;
        }

        public void OnLayersChange(ViewLayersData activeLayerType)
        {
            poiMode.SetActive(activeLayerType.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup));
        }
    }
}
