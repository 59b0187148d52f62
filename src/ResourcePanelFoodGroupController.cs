/*
 * Food variant of a resource group panel that puts an estimate of how many days the group's crates
 * will last into the group tooltip. The estimate is recomputed when representative resources
 * update and when the available worker count changes. The worker handler is attached before base
 * initialization and detached in OnDestroy.
 */
using UnityEngine;
using Controllers;
using Controllers.CharacterLogic;
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Characters;
using Gameplay.Units.Workers.WorkSystem;

public class ResourcePanelFoodGroupController :  ResourcePanelGroupController
{
    #region SERIALIZED FIELDS

    [SerializeField]
    private CharacterDraft workerData;

    #endregion

    private float _sumGroupCratesCount;
    private int _lastsDays;

    public override void InitializeResourceUIGroup(ResourcePanelData.ResourcePanelGroup resourceGroup, StockroomsController stockroomsController, Game.FoodConsumingConfig foodConsumingConfig)
    {
        WorkController.OnAvailableWorkersCountChange += OnAvailableWorkersCountChanged;
        base.InitializeResourceUIGroup(resourceGroup, stockroomsController, foodConsumingConfig);

    }

    private void OnAvailableWorkersCountChanged(int obj)
    {
        UpdateFoodLasts();
    }

    protected override void UpdateRepresentativeResources()
    {
        base.UpdateRepresentativeResources();
        _sumGroupCratesCount = GetRepresentativeCratesCount();
        UpdateFoodLasts();
    }

    protected override void SetGroupTooltip(string text)
    {
        // Fills the {x} placeholder with the last computed day count. For example, "Lasts {x}
        // days" becomes "Lasts 4 days".
        var modifiedText = text.Replace("{x}", $"{_lastsDays}");
        base.SetGroupTooltip(modifiedText);
    }

    private void UpdateFoodLasts()
    {
        FoodConsumingData foodConsumingData = _foodConsumingConfig.GetFoodConsumingData();

        // Daily use is adults times the adult rate plus children times the child rate. For
        // example, 10 citizens including 2 children, at rates of 1 and 0.5, give 8 + 1 = 9.
        float consumedResourceRate = foodConsumingData.ConsumePerDay * (CitizensController.CitizensCount - CitizensController.ChildrenCount)
                                   + foodConsumingData.ChildConsumePerDay * CitizensController.ChildrenCount;

        // Floors the crate total divided by daily use. For example, 40 crates / 9 = 4.44, which
        // gives 4 days.
        _lastsDays = Mathf.FloorToInt(_sumGroupCratesCount / consumedResourceRate);

        SetGroupTooltip(_tooltipText);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        WorkController.OnAvailableWorkersCountChange -= OnAvailableWorkersCountChanged;

    }
}
