/*
 * Sets up the resources panel. After base initialization it hands the stockroom controller to the
 * full-storage warning, then instantiates one group per entry in panelData, in list order.
 */
using System;
using Controllers;
using DG.Tweening;
using Game;
using UITools;
using UnityEngine;
using Zenject;

public class ResourcesPanelCanvas : HiddenUIObject
{
    [SerializeField]
    private ResourcePanelData panelData;

    [SerializeField]
    private Transform groupsContainer;

    [SerializeField]
    private ResourcesPanelWarningUI fullWarning;

    [Inject]
    private StockroomsController _stockroomsController;

    [Inject]
    private FoodConsumingConfig _foodConsumingConfig;

    protected override void Init()
    {
        base.Init();
        fullWarning.Init(_stockroomsController);
        CreateGroups();
    }

    private void CreateGroups()
    {
        foreach (ResourcePanelData.ResourcePanelGroup resourceGroup in panelData.ResourceGroups)
        {
            // Each group supplies its own prefab, so groups can use different controller
            // subclasses, and each receives the injected controllers.
            UnityEngine.Object.Instantiate(resourceGroup.PanelGroupPrefab, groupsContainer).InitializeResourceUIGroup(resourceGroup, _stockroomsController, _foodConsumingConfig);
        }
    }
}
