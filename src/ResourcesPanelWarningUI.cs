/*
 * Shows a warning while the stockroom has less than one unit of free space. Init subscribes to
 * resource and capacity updates, and either event rechecks the space, so the warning keeps its
 * serialized state until the first event. OnDestroy unsubscribes and relies on Init having set the
 * controller.
 */
using Controllers;
using Gameplay.GameResources;
using UI.Tooltips;
using UnityEngine;

public class ResourcesPanelWarningUI : MonoBehaviour
{
    private StockroomsController _stockroomsController;

    [SerializeField]
    private GameObject fullWarningContainer;

    [SerializeField]
    private TooltipTriggerUI iconWarningTooltip;

    public void Init(StockroomsController stockroomsController)
    {
        _stockroomsController = stockroomsController;
        _stockroomsController.Container.OnResourcesUpdated += OnResourcesUpdated;
        _stockroomsController.Container.OnCapacityUpdated += OnCapacityUpdated;
    }

    private void OnDestroy()
    {
        _stockroomsController.Container.OnResourcesUpdated -= OnResourcesUpdated;
        _stockroomsController.Container.OnCapacityUpdated -= OnCapacityUpdated;
    }

    private void OnCapacityUpdated(ResourcesContainer arg1, int arg2)
    {
        CheckCapacity();
    }

    private void OnResourcesUpdated()
    {
        CheckCapacity();
    }

    private void CheckCapacity()
    {
        // A value of 0.5 free space shows the warning; 1 or more hides it.
        if (_stockroomsController.GetSpaceLeft() < 1f)
        {
            fullWarningContainer.SetActive(value: true);
            return;
        }
        fullWarningContainer.SetActive(value: false);
    }
}
