/*
 * Shows or hides a set of objects depending on whether one specific view layer is active, combined
 * with an external enable switch. It reacts to ViewLayersController updates and re-evaluates
 * whenever either input changes.
 */
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

namespace Gameplay.MapLayers
{
    public class ViewLayersChangeHandler : MonoBehaviour
    {
        [SerializeField] private SpecificViewLayerType specificLayer;
        [SerializeField] private GameObject[] elementsToShow;

        private ViewLayersController _viewLayersController;
        private bool _outsideEnableStatus = true;

        [Inject]
        public void Construct(ViewLayersController viewLayersController)
        {
            _viewLayersController = viewLayersController;
            _viewLayersController.OnLayersUpdated += HandleLayersUpdated;
            
            // Reads the static ViewLayersData, so ViewLayersController.Construct must have
            // assigned it before this runs.
            UpdateElements(ViewLayersController.ViewLayersData.IsSpecificLayerActive(specificLayer));
        }

        private void OnDestroy()
        {
            _viewLayersController.OnLayersUpdated -= HandleLayersUpdated;
        }
        
        public void SetOutsideEnableStatus(bool status)
        {
            _outsideEnableStatus = status;
            UpdateElements(ViewLayersController.ViewLayersData.IsSpecificLayerActive(specificLayer));
        }

        private void HandleLayersUpdated(ViewLayersData viewLayersData)
        {
            UpdateElements(viewLayersData.IsSpecificLayerActive(specificLayer));
        }

        private void UpdateElements(bool isLayerActive)
        {
            for (int i = 0; i < elementsToShow.Length; i++)
            {
                GameObject elementToShow = elementsToShow[i];
                // Unity's null check here also skips entries that have been destroyed.
                if (elementToShow)
                {
                    // Both conditions are required: switching SetOutsideEnableStatus off hides
                    // everything even while the layer is active.
                    bool activeStatus = isLayerActive && _outsideEnableStatus;
                    elementToShow.SetActive(activeStatus);
                }
            }
        }
    }
}
