/*
 * Repair job in which builder workers at a vehicle's entrances turn resource crates into repair
 * time, and repair time into health. The constructor reads the vehicle's repair cost and repair
 * time and gives each crate an equal slice of that time. A ResourcesDispatcher is built from Cost,
 * the job's own container and the stockrooms. Each Execute tick either spends time against the
 * current crate's budget or consumes the next crate from the container. It then converts any gain
 * in Progress into hit points. ResourceUsed reports, for each resource, how much has been
 * delivered compared with StartingCost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

public class VehicleRepairWork : Work, IWorkWithCost
{
    private Vehicle _vehicle;
    private ResourcesDispatcher _resourcesDispatcher;

    private StockroomsController _stockroomsController;

    private ResourcesContainer _container;
    /// <summary>
    /// Cost holds the crates still owed and is decremented as crates are consumed. StartingCost is
    /// a copy of the original amounts, used for totals.
    /// </summary>
    public Dictionary<ResourceID, int> Cost;
    public Dictionary<ResourceID, int> StartingCost;

    /// <summary>
    /// The arguments are the vehicle, the resource, the crates used plus the crates held, and the
    /// starting cost.
    /// </summary>
    public Action<Vehicle, ResourceID, float, float> ResourceUsed;

    public override Employment EmploymentType() => Employment.prof_builder;

    public ResourcesContainer ResourcesContainer => _container;
    public override IEnterable Enterable => null;

    public float TimeRepairing { get; private set; }
    public float TimeToRepair { get; private set; }

    public float PreviousProgress { get; private set; }
    public float StartHealthDiff { get; private set; }
    public float ConsumeResourceTime { get; private set; }
    public float CurrentResourceTime { get; private set; }

    public ResourcesDispatcher GetResourcesDispatcher()
    {
        return _resourcesDispatcher;
    }

    public void SetPreviousProgress(float value)
    {
        PreviousProgress = value;
    }

    public void SetStartHealthDiff(float value)
    {
        StartHealthDiff = value;
    }

    public void SetTimeRepairing(float value)
    {
        TimeRepairing = value;
    }

    public void SetTimeToRepair(float value)
    {
        TimeToRepair = value;
    }

    public void SetCurrentResourceTime(float value)
    {
        CurrentResourceTime = value;
    }

    public void SetConsumeResourceTime(float value)
    {
        ConsumeResourceTime = value;
    }

    public Vehicle VehicleBeingRepaired => _vehicle;

    /// <summary>
    /// Counts the crates consumed so far for each resource.
    /// </summary>
    public Dictionary<ResourceID, int> UsedResources = new Dictionary<ResourceID, int>();

    public VehicleRepairWork(Vehicle vehicle, StockroomsController stockroomsController, SignalBus signalBus) :
        base(vehicle.Data.MaxRepairWorkers, signalBus)
    {
        _vehicle = vehicle;
        _stockroomsController = stockroomsController;
        Cost = _vehicle.GetRepairCost();
        StartingCost = new Dictionary<ResourceID, int>(Cost);
        _container = new ResourcesContainer(100000000, false);
        _resourcesDispatcher = new ResourcesDispatcher(Cost, ResourcesContainer, stockroomsController);
        TimeToRepair = _vehicle.GetRepairTime();
        // This is the fraction of health missing at the start; a vehicle at 0.4 health gives 0.6.
        SetStartHealthDiff(1 - vehicle.Health.GetHealthAmount01());
        // If TimeToRepair is 60 and Cost.Sum() is 6, each crate buys 10 seconds.
        // CurrentResourceTime starts with one crate's worth, so work begins before any crate is
        // consumed.
        ConsumeResourceTime = (TimeToRepair / Cost.Sum());
        CurrentResourceTime = ConsumeResourceTime;
        IsDone = false;
        Progress = 0f;
    }

    public override IEnumerable<Vector3> GetWorkPositions(Character worker)
    {
        return _vehicle.GetEntrances();
    }

    public override Transform GetRelatedTransform() => _vehicle.transform;

    public override Vector3 GetPosition()
    {
        return _vehicle.Position;
    }

    public void UpdateDispatcher()
    {
        _resourcesDispatcher.SetCost(Cost);
    }

    /// <summary>
    /// Returns the first resource, in dictionary order, for which even the stockrooms, the workers'
    /// loads, this container and the crates already used fall short of the starting cost. For
    /// example, 3 + 2 + 1 + 3 = 9 is less than 10, so that resource is returned. None means
    /// everything needed exists somewhere.
    /// </summary>
    public override ResourceID GetNeedResource()
    {
        foreach (KeyValuePair<ResourceID, int> kvp in Cost)
        {
            float stockroomsQuantity = _stockroomsController.GetResourceQuantity(kvp.Key);
            float workersQuantity = _resourcesDispatcher.GetWorkersResourceQuantity(kvp.Key);
            float selfContainerQuantity = 0f;
            float selfUsedResourceQuantity = 0f;
            if (ResourcesContainer.HasResource(kvp.Key))
            {
                selfContainerQuantity += ResourcesContainer.GetResourceQuantity(kvp.Key);
            }

            if (UsedResources.TryGetValue(kvp.Key, out int value))
            {
                selfUsedResourceQuantity += value;
            }

            if (stockroomsQuantity + workersQuantity + selfContainerQuantity + selfUsedResourceQuantity >=
                StartingCost[kvp.Key])
            {
                continue;
            }

            return kvp.Key;
        }

        return ResourceID.None;
    }

    public override WorkStatus Execute(Character worker)
    {
        if (IsDone)
        {
            worker.AnimationController.StopWorkAnimation();
            return WorkStatus.Completed;
        }

        int costSum = Cost.Sum();

        // The job stops with NoResources only while crates are still owed and none are held in the
        // container.
        if (costSum > 0 && GetAvailableResourceForRepair() == ResourceID.None)
        {
            worker.AnimationController.StopWorkAnimation();
            return WorkStatus.NoResources;
        }

        worker.AnimationController.SetSpeed(0);
        worker.AnimationController.SetWorkAnimation(EmploymentType());

        // Once every owed crate has been consumed, time builds up without any crate budget.
        if (costSum <= 0)
        {
            TimeRepairing += worker.WorkModule.DeltaTimeExecute;
        }
        else
        {
            if (CurrentResourceTime >= 0)
            {
                TimeRepairing += worker.WorkModule.DeltaTimeExecute;
                CurrentResourceTime -= worker.WorkModule.DeltaTimeExecute;
            }
            else if (CurrentResourceTime < 0)
            {
                // No repair time is added on this tick; the tick is spent consuming one crate.
                UseResourceForRepair();
            }
        }

        UpdateRepairProgress(costSum);

        // Health is added in proportion to the progress gained. For example, with 200 max HP, a
        // StartHealthDiff of 0.6 and a gain of 0.1, the vehicle gets +12 HP, so full progress
        // restores exactly the missing share.
        if (PreviousProgress < Progress)
        {
            float deltaProgress = Progress - PreviousProgress;
            _vehicle.Health.AddHp(_vehicle.Data.Hp * deltaProgress * StartHealthDiff);
        }

        if (Progress >= 1f)
        {
            // Because the first crate's time was granted up front, crates can still be owed when
            // Progress reaches 1; they are taken here.
            ConsumeAllRepairResources();
            IsDone = true;

            return WorkStatus.Completed;
        }

        return WorkStatus.InProgress;
    }

    public override void DeleteWork()
    {
        UsedResources.Clear();
        base.DeleteWork();
    }

    public override bool NeedResource(ResourceID resourceID)
    {
        // Example: Cost for a resource is 4 and the container holds 3 crates, so one more is
        // needed and this returns true.
        return Cost.ContainsKey(resourceID) && Cost[resourceID] - ResourcesContainer.GetCratesCount(resourceID) > 0;
    }

    public bool HasAnyResourceForConstruction()
    {
        return GetAvailableResourceForRepair() != ResourceID.None;
    }

    public void ForceResourcesUpdate()
    {
        // Walks every value of ResourceID, firing ResourceUsed only for those present in Cost.
        foreach (ResourceID item in (ResourceID[])Enum.GetValues(typeof(ResourceID)))
        {
            if (!Cost.ContainsKey(item))
                continue;

            int selfUsedResourceQuantity = UsedResources.TryGetValue(item, out int value) ? value : 0;
            ResourceUsed?.Invoke(_vehicle, item, (selfUsedResourceQuantity + ResourcesContainer.GetCratesCount(item)),
                StartingCost[item]);
        }
    }

    private ResourceID GetAvailableResourceForRepair()
    {
        foreach (KeyValuePair<ResourceID, int> kvp in Cost)
        {
            if (kvp.Value > 0 && ResourcesContainer.GetCratesCount(kvp.Key) > 0)
            {
                return kvp.Key;
            }
        }

        return ResourceID.None;
    }

    private void UpdateRepairProgress(int costSum)
    {
        SetPreviousProgress(Progress);
        // Progress is derived from elapsed time alone. The following check forces it to 1 once
        // time is up and nothing is owed.
        Progress = Mathf.Clamp01(TimeRepairing / TimeToRepair);
        if (TimeToRepair - TimeRepairing <= 0 && costSum <= 0)
        {
            Progress = 1f;
        }
    }

    private void UseResourceForRepair()
    {
        if (CurrentResourceTime <= 0f)
        {
            UseResourceForRepair(GetAvailableResourceForRepair());
        }
    }

    private bool UseResourceForRepair(ResourceID resourceID, int amount = 1)
    {
        if (resourceID == ResourceID.None)
        {
            return false;
        }

        if (!ResourcesContainer.RemoveCrates(resourceID, amount))
        {
            return false;
        }

        Cost[resourceID] -= amount;
        // Any overshoot carries over. With a 10-second budget per crate and a balance of -0.3, the
        // new balance is 9.7.
        CurrentResourceTime = ConsumeResourceTime + CurrentResourceTime;

        UsedResources.SafeAddOrIncrease(resourceID, amount);

        int selfUsedResourceQuantity = UsedResources[resourceID];

        ResourceUsed?.Invoke(_vehicle, resourceID, selfUsedResourceQuantity + ResourcesContainer.GetCratesCount(resourceID),
            StartingCost[resourceID]);
        return true;
    }

    private void ConsumeAllRepairResources()
    {
        if (Cost.Sum() <= 0)
        {
            return;
        }

        // Taking a snapshot of the keys lets Cost values be changed inside the loop without
        // disturbing the enumeration.
        foreach (ResourceID resourceID in Cost.Keys.ToList())
        {
            if (!UseResourceForRepair(resourceID, Cost[resourceID]))
            {
                Debug.LogError("Can't consume construction resources");
            }
        }
    }
}
