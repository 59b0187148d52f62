/*
 * Repairs a structure by spending resource crates delivered to its container while workers put in
 * time. Cost holds what is still to be spent and TotalCost the full amount. Restart refills Cost,
 * resets progress and builds a new ResourcesDispatcher over it. Each Execute call adds the
 * worker's delta to a shared timer, turns it into Progress, heals the structure through
 * OnProgressUpdated, and spends one crate whenever the resource timer reaches its share. At full
 * progress, the rest of the cost is spent at once and the work is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Workers;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Player.Workers.WorkSystem.Works
{
    public class RepairStructureWork : Work, IWorkWithCost
    {
        /// <summary>
        /// Arguments are the structure, the resource, crates used plus crates waiting in the
        /// container, and the total needed.
        /// </summary>
        public Action<Structure, ResourceID, float, float> OnResourceUsed;

        /// <summary>
        /// Recreated by every Restart, which the constructor calls, so it is set before
        /// GetNeedResource can run.
        /// </summary>
        private ResourcesDispatcher _resourcesDispatcher = null;
        public override ScriptableObjectScripts.UI.Employment EmploymentType() => ScriptableObjectScripts.UI.Employment.prof_builder;

        private readonly StockroomsController _stockroomsController;
        public readonly Structure Structure;
        public override IEnterable Enterable => Structure.Enterable;
        public ResourcesContainer ResourcesContainer => Structure.ResourcesContainer;
        public Dictionary<ResourceID, int> Cost;
        public Dictionary<ResourceID, int> TotalCost;
        public IReadOnlyDictionary<ResourceID, int> ConstructionCost => Cost;
        public bool CanCancel { get; private set; }

        public float TimeConstructing { get; private set; } = 0;
        public float TimeToConstruct { get; private set; } = 0;
        public float CurrentResourceTime { get; private set; } = 0;
        public float ConsumeResourceTime { get; private set; } = 0;
        public float PreviousProgress { get; private set; } = 0;
        /// <summary>
        /// The missing health fraction at creation; full progress heals exactly this much.
        /// </summary>
        public float StartHealthDiff { get; private set; } = 0;
        public Dictionary<ResourceID, int> UsedResources = new();

        public RepairStructureWork(Structure structure, Dictionary<ResourceID, int> cost, float timeToConstruct,
                                   StockroomsController stockroomsController, SignalBus signalBus)
            : base(structure.CountMaxRepairWorkersFromDraft(), signalBus)
        {
            Structure = structure;
            _stockroomsController = stockroomsController;

            // TotalCost is a separate copy, while Cost is the caller's own dictionary and is
            // decreased as crates are spent.
            TotalCost = new(cost);
            Cost = cost;

            SetTimeToConstruct(timeToConstruct);

            SetStartHealthDiff(1f - structure.Health.GetHealthAmount01());
            OnProgressUpdated += SetHealthToStructure;

            Restart();

            if (structure is Building building)
            {
                NearDistance = building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetCircumradius();
            }
        }

        public void SetCancelStatus(bool canCancel)
        {
            CanCancel = canCancel;
        }

        /// <summary>
        /// Returns the first resource whose stockroom stock, worker-held amount and used (or
        /// delivered) amount together fall short of its Cost entry: a need of 10 with 4 stocked, 3
        /// held and 2 used returns it. A recorded used amount replaces the container count rather
        /// than adding to it.
        /// </summary>
        public override ResourceID GetNeedResource()
        {
            foreach (var needResource in Cost)
            {
                float structureResources = _stockroomsController.GetResourceQuantity(needResource.Key);
                float holdersResource = _resourcesDispatcher.GetWorkersResourceQuantity(needResource.Key);
                float carryingResources = 0;
                float alreadyUsed = 0;
                if (ResourcesContainer.HasResource(needResource.Key))
                    alreadyUsed = ResourcesContainer.GetResourceQuantity(needResource.Key);

                if (UsedResources.ContainsKey(needResource.Key))
                    alreadyUsed = UsedResources[needResource.Key];

                if (structureResources + holdersResource + carryingResources + alreadyUsed < needResource.Value)
                    return needResource.Key;
            }

            return ResourceID.None;
        }

        /// <summary>
        /// True while the remaining cost exceeds the crates already delivered.
        /// </summary>
        public override bool NeedResource(ResourceID resourceID) =>
            Cost.ContainsKey(resourceID) && Cost[resourceID] - ResourcesContainer.GetCratesCount(resourceID) > 0;

        public override WorkStatus Execute(Character worker)
        {
            if (IsDone)
                return WorkStatus.Completed;
            
            worker.AnimationController.SetSpeed(0f);
            worker.AnimationController.SetWorkAnimation(EmploymentType());

            int totalCost = Cost.Sum();
            // With cost left and no delivered crate for any outstanding resource, the repair
            // stalls without adding time.
            if (totalCost > 0 && GetAvailableResourceForConstruction() == ResourceID.None)
            {
                return WorkStatus.NoResources;
            }

            SetTimeConstructing(TimeConstructing + worker.WorkModule.DeltaTimeExecute);

            UpdateConstructionProgress();

            // A free repair skips crate spending and finishes on time alone.
            if (totalCost > 0)
            {
                UseResourceForConstruction(worker);
            }

            if (Progress >= 1f)
            {
                // Whatever cost remains is spent at once; an error is logged if the container
                // lacks the crates.
                ConsumeAllConstructionResources();

                IsDone = true;
                
                return WorkStatus.Completed;
            }

            return WorkStatus.InProgress;
        }

        protected override void IncreasesWorkerWorking(Character worker)
        {
            base.IncreasesWorkerWorking(worker);

            worker.WorkModule.SetDustPlaying(true);
        }

        protected override void DecreasesWorkerWorking(Character worker)
        {
            base.DecreasesWorkerWorking(worker);

            worker.WorkModule.SetDustPlaying(false);
        }

        private void UpdateConstructionProgress()
        {
            // Saving the old value first lets SetHealthToStructure heal only the increase.
            SetPreviousProgress(Progress);
            Progress = Mathf.Clamp01(TimeConstructing / TimeToConstruct);
        }

        //Healing structure
        private void SetHealthToStructure(float newProgress)
        {
            // Heals only on forward steps: with a start difference of 0.6, going from 0.25 to 0.5
            // passes 0.25 × 0.6 = 0.15.
            if (PreviousProgress < newProgress)
            {
                var progressDiff = newProgress - PreviousProgress;
                Structure.UpdateStructureHealthDuringBuilding(progressDiff * StartHealthDiff);
            }
        }

        private void UseResourceForConstruction(Character worker)
        {
            SetCurrentResourceTime(CurrentResourceTime + worker.WorkModule.DeltaTimeExecute);

            // ConsumeResourceTime is 1 divided by the remaining cost, so with 60 seconds and 12
            // crates one crate is spent every 5 seconds of accumulated time. The timer keeps
            // growing until a crate is actually spent.
            if (CurrentResourceTime / TimeToConstruct >= ConsumeResourceTime)
            {
                UseResourceForConstruction(GetAvailableResourceForConstruction());
            }
        }

        private void ConsumeAllConstructionResources()
        {
            if (Cost.Sum() <= 0)
                return;

            // Iterates a copy of the keys because Cost is written inside the loop.
            foreach (ResourceID resourceID in new List<ResourceID>(Cost.Keys))
            {
                if (!UseResourceForConstruction(resourceID, Cost[resourceID]))
                {
                    Debug.LogError("Can't consume construction resources");
                }
            }
        }

        private bool UseResourceForConstruction(ResourceID resourceID, int amount = 1)
        {
            if (resourceID == ResourceID.None)
                return false;
            
            if (!ResourcesContainer.RemoveCrates(resourceID, amount))
                return false;

            Cost[resourceID] -= amount;

            SetCurrentResourceTime(0f);

            UsedResources.SafeAddOrIncrease(resourceID, amount);

            int dictAmount = UsedResources[resourceID];
            OnResourceUsed?.Invoke(Structure, resourceID, dictAmount + ResourcesContainer.GetCratesCount(resourceID), TotalCost[resourceID]);

            UpdateConstructionProgress();

            return true;
        }

        public void ForceResourcesUpdate()
        {
            // Reports every resource in the construction cost, in enum order, without spending
            // anything.
            foreach (var resourceID in (ResourceID[])Enum.GetValues(typeof(ResourceID)))
            {
                if (!ConstructionCost.ContainsKey(resourceID)) continue;

                var dictAmount = UsedResources.ContainsKey(resourceID) ? UsedResources[resourceID] : 0;
                
                OnResourceUsed?.Invoke(Structure, resourceID, dictAmount + ResourcesContainer.GetCratesCount(resourceID), TotalCost[resourceID]);
            }
        }

        public override IEnumerable<Vector3> GetWorkPositions(Character worker) => Structure.GetWorkPositions(worker);

        public override Transform GetRelatedTransform() => Structure.transform;

        public bool HasAnyResourceForConstruction()
        {
            return GetAvailableResourceForConstruction() != ResourceID.None;
        }

        public ResourcesDispatcher GetResourcesDispatcher() => _resourcesDispatcher;

        /// <summary>
        /// With clearCost false, Cost and UsedResources keep their partial values and the spend
        /// interval is recomputed from what remains. A remaining sum of 0 gives an infinite
        /// interval, which Execute never uses because it skips spending then.
        /// </summary>
        public void Restart(bool clearCost = true)
        {
            IsDone = false;

            if (clearCost)
            {
                Cost.Clear();
                Cost.Merge(TotalCost);
                UsedResources.Clear();
            }

            SetConsumeResourceTime(1f / Cost.Sum());
            // A new dispatcher each time, built over the current Cost and container.
            _resourcesDispatcher = new ResourcesDispatcher(Cost, ResourcesContainer, _stockroomsController);

            Progress = 0f;
        }

        private ResourceID GetAvailableResourceForConstruction()
        {
            // Returns the first outstanding resource that has at least one crate delivered, or
            // None.
            foreach (var resourceNeed in Cost)
            {
                if (resourceNeed.Value > 0 && ResourcesContainer.GetCratesCount(resourceNeed.Key) > 0)
                {
                    return resourceNeed.Key;
                }
            }

            return ResourceID.None;
        }

        public void SetTimeConstructing(float value) => TimeConstructing = value;
        public void SetTimeToConstruct(float value) => TimeToConstruct = value;
        public void SetCurrentResourceTime(float value) => CurrentResourceTime = value;
        public void SetConsumeResourceTime(float value) => ConsumeResourceTime = value;
        public void SetPreviousProgress(float value) => PreviousProgress = value;
        public void SetStartHealthDiff(float value) => StartHealthDiff = value;
    }
}
