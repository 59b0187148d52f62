/*
 * Runs the resource discard popup. HandleDiscardRequestIn stores the target container and
 * resource, shows the popup with the current quantity, and pauses. The canvas then reports either
 * an amount to remove or a plain discard click, and both end in Clear, which closes the popup and
 * unpauses. The canvas events read the stored selection, so a request must come first.
 */
using System;
using Controllers.Pausing;
using Gameplay.GameResources;
using UI;

namespace Controllers
{
    public class ResourceDiscardController : IDisposable
    {
        private readonly DiscardResourceCanvas _discardResourceCanvas;
        private readonly PauseController _pauseController;
        
        public bool IsShowing { get; private set; }

        private ResourcesContainer _selectedContainer;
        private ResourceID _selectedResource;
        private int _selectedCount;
        
        public ResourceDiscardController(DiscardResourceCanvas discardResourceCanvas, PauseController pauseController)
        {
            _discardResourceCanvas = discardResourceCanvas;
            _discardResourceCanvas.OnRemoveValueSelected += HandleRemoveValueSelected;
            _discardResourceCanvas.OnDiscardClicked += HandleDiscardClicked;
            
            _pauseController = pauseController;
        }

        public void Dispose()
        {
            _discardResourceCanvas.OnRemoveValueSelected -= HandleRemoveValueSelected;
            _discardResourceCanvas.OnDiscardClicked -= HandleDiscardClicked;
        }

        public void HandleDiscardRequestIn(ResourcesContainer resourcesContainer, ResourceID resourceType)
        {
            _selectedContainer = resourcesContainer;
            _selectedResource = resourceType;
            
            // The container reports a float quantity, and the popup gets the whole total as the
            // upper bound for the amount.
            float totalCount = _selectedContainer.GetResourceQuantity(resourceType);
            _discardResourceCanvas.ShowPopup(totalCount);
            
            _pauseController.PausePopup();

            IsShowing = true;
        }
        
        private void HandleRemoveValueSelected(int removeValue)
        {
            // Removes the chosen whole amount from the container stored at request time, then
            // closes the popup.
            _selectedContainer.RemoveResource(_selectedResource, removeValue, false);
            Clear();
        }

        private void HandleDiscardClicked()
        {
            Clear();
        }

        public void Clear()
        {
            // The IsShowing guard lets Clear run twice, for example from a canvas event and from
            // an outside caller, with only one unpause.
            if (IsShowing)
            {
                _discardResourceCanvas.Clear();
                
                _pauseController.UnpausePopup();
                
                IsShowing = false;
            }
        }
    }
}
