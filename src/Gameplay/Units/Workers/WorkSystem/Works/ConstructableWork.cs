/*
 * Runs a building job that turns crates in the structure's container and worker time into
 * construction progress for a Structure. Cost holds the units still owed, TotalCost the full bill
 * and UsedResources what was already consumed. Execute is called per worker tick: it advances
 * TimeConstructing and uses a per-crate time budget to pull one crate at a time. When the time
 * runs out, whatever Cost still holds is taken at once and the work is marked done. Restart
 * rebuilds the budget and the ResourcesDispatcher from Cost, and DeleteWork drops consumed crates
 * back out if the build never finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using MapOperator.Runtime.Utils.Extensions;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    public abstract class ConstructableWork : Work, IWorkWithCost
    {
        /// <summary>
        /// Units of each resource still to be consumed; counts down as crates are used and is
        /// refilled from TotalCost by Restart.
        /// </summary>
        public Dictionary<ResourceID, int> Cost;
        /// <summary>
        /// Full cost, copied from the constructor argument so it survives the clearing and
        /// refilling of Cost.
        /// </summary>
        public Dictionary<ResourceID, int> TotalCost;
        /// <summary>
        /// Crates already consumed per resource; DeleteWork drops these back out when the build is
        /// abandoned.
        /// </summary>
        public Dictionary<ResourceID, int> UsedResources = new();

        protected ResourcesDispatcher ResourcesDispatcher;

        public float TimeToConstruct { get; private set; }
        /// <summary>
        /// Seconds of construction still funded by the last consumed crate; once it drops below
        /// zero, Execute consumes the next crate.
        /// </summary>
        public float CurrentResourceTime { get; private set;}
        /// <summary>
        /// Seconds of construction each crate pays for: TimeToConstruct divided by the crates in
        /// Cost, e.g. 10 s over 5 crates gives 2 s.
        /// </summary>
        public float ConsumeResourceTime { get; private set; }
        public float TimeConstructing { get; private set; }
        public float PreviousProgress { get; private set; }
        public bool CanCancel { get; private set; }
        public Structure Structure { get; }
        public IReadOnlyDictionary<ResourceID, int> ConstructionCost => Cost;

        /// <summary>
        /// Raised with the structure, the resource, the crates used plus those waiting in the
        /// container, and that resource's total cost.
        /// </summary>
        public Action<Structure, ResourceID, float, float> ResourceUsed;
        public override Employment EmploymentType()
        {
            return Employment.prof_builder;
        }

        public override Core.EnterableSystem.IEnterable Enterable => Structure.Enterable;
        public ResourcesContainer ResourcesContainer => Structure.ResourcesContainer;

        protected readonly StockroomsController StockroomsController;

        /// <summary>
        /// Limits obstacle removal to a single run per work instance.
        /// </summary>
        bool _removedObstacles;

        public ConstructableWork(Structure structure, Dictionary<ResourceID, int> cost, float timeToConstruct, 
            StockroomsController stockroomsController, SignalBus signalBus) : base(structure.CountMaxWorkersFromDraft(), signalBus)
        {
            Structure = structure;
            TotalCost = new Dictionary<ResourceID, int>(cost);
            Cost = cost;
            TimeToConstruct = timeToConstruct;
            StockroomsController = stockroomsController;
            // Must come after the assignments above, because it reads Cost, TotalCost,
            // TimeToConstruct, the stockrooms and the structure's container to build the budget
            // and the dispatcher.
            Restart(true);
        }

        public override WorkStatus Execute(Character worker)
        {
            if (IsDone)
                return WorkStatus.Completed;

            RemoveOverlappingObstacles();

            worker.AnimationController.SetSpeed(0);
            worker.AnimationController.SetWorkAnimation(EmploymentType());

            // Remaining units across all resources; zero means only time is left to spend.
            var totalCost = Cost.Sum();

            // With crates still owed but none of them in the container, the tick makes no progress
            // at all.
            if (totalCost > 0 && GetAvailableResourceForConstruction() == ResourceID.None)
                return WorkStatus.NoResources;

            // Time only advances while the crate budget is not negative; a tick that finds it
            // negative consumes a crate instead. With 10 s and 5 crates the first 2 s run on the
            // initial budget, then a crate is taken roughly every 2 s, and what is still owed when
            // time runs out is taken by ConsumeAllConstructionResources.
            if (totalCost <= 0)
                TimeConstructing += worker.WorkModule.DeltaTimeExecute;
            else if (CurrentResourceTime >= 0)
            {
                TimeConstructing += worker.WorkModule.DeltaTimeExecute;
                CurrentResourceTime -= worker.WorkModule.DeltaTimeExecute;
            }
            else if (CurrentResourceTime < 0)
                UseResourceForConstruction(worker);

            UpdateConstructionProgress(totalCost);

            // Settles any crates still owed so Cost ends at zero before IsDone is set.
            if (Progress >= 1)
            {
                ConsumeAllConstructionResources();

                IsDone = true;

                return WorkStatus.Completed;
            }

            return WorkStatus.InProgress;
        }

        void RemoveOverlappingObstacles()
        {
            if (_removedObstacles)
                return;

            if (Structure is not ValidatableStructure validatableStructure)
                return;

            validatableStructure.RemoveOverlappingObstacles();
            _removedObstacles = true;
        }

        /// <summary>
        /// Re-raises ResourceUsed for each resource in the cost so listeners can resync without
        /// waiting for the next consumed crate.
        /// </summary>
        public void ForceResourcesUpdate()
        {
            foreach (var resource in (ResourceID[])Enum.GetValues(typeof(ResourceID)))
            {
                if (ConstructionCost.ContainsKey(resource))
                {
                    int addValue = UsedResources.TryGetValue(resource, out int value) ? value : 0;
                    ResourceUsed?.Invoke(Structure, resource, addValue + ResourcesContainer.GetCratesCount(resource),
                        TotalCost[resource]);
                }
            }
        }

        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            return Structure.GetWorkPositions(worker);
        }

        public override Transform GetRelatedTransform()
        {
            return Structure.transform;
        }

        public override Vector3 GetPosition()
        {
            return GetRelatedTransform().position;
        }

        public override bool HasProfit(ResourceID resourceID)
        {
            return false;
        }

        public override bool NeedResource(ResourceID resourceID)
        {
            // True only while the units owed exceed the crates already waiting, e.g. 3 owed with 2
            // waiting still needs one, 3 with 3 does not.
            return Cost.ContainsKey(resourceID) && Cost[resourceID] - ResourcesContainer.GetCratesCount(resourceID) > 0;
        }

        public bool HasAnyResourceForConstruction()
        {
            return GetAvailableResourceForConstruction() != ResourceID.None;
        }

        /// <summary>
        /// With clearCost false the remaining Cost is kept and only the budget and dispatcher are
        /// rebuilt from it. Progress is zeroed, but TimeConstructing is left as is and the next
        /// Execute derives Progress from it again.
        /// </summary>
        public void Restart(bool clearCost = true)
        {
            IsDone = false;

            if (clearCost)
            {
                Cost.Clear();
                Cost.Merge(TotalCost);
            }

            // If Cost sums to zero this float division gives infinity, or NaN when TimeToConstruct
            // is also zero; Execute then takes its no-cost branch and never reads the budget.
            ConsumeResourceTime = TimeToConstruct / Cost.Sum();
            CurrentResourceTime = ConsumeResourceTime;
            // A new dispatcher is created each time, handed the current Cost.
            ResourcesDispatcher = new ResourcesDispatcher(Cost, ResourcesContainer, StockroomsController);

            Progress = 0;
        }

        /// <summary>
        /// Finishes at once without consuming crates: with Cost cleared nothing is owed, and
        /// UsedResources keeps whatever was consumed before.
        /// </summary>
        public virtual void BuildImmediately()
        {
            RemoveOverlappingObstacles();
            Cost.Clear();
            Progress = 1;
            IsDone = true;
            TimeConstructing = TimeToConstruct;
        }

        public ResourcesDispatcher GetResourcesDispatcher()
        {
            return ResourcesDispatcher;
        }

        protected override void IncreasesWorkerWorking(Character worker)
        {
            base.IncreasesWorkerWorking(worker);
            // The dust effect follows a worker joining or leaving this work.
            worker.WorkModule.SetDustPlaying(true);
        }

        protected override void DecreasesWorkerWorking(Character worker)
        {
            base.DecreasesWorkerWorking(worker);
            worker.WorkModule.SetDustPlaying(false);
        }

        void UseResourceForConstruction(Character worker)
        {
            // A None result is ignored by the overload, so the budget stays negative and a later
            // tick tries again.
            if (CurrentResourceTime <= 0)
            {
                var foundResourceType = GetAvailableResourceForConstruction();
                UseResourceForConstruction(foundResourceType);
            }
        }

        bool UseResourceForConstruction(ResourceID resourceID, int amount = 1)
        {
            if (resourceID == ResourceID.None)
                return false;

            if (!ResourcesContainer.RemoveCrates(resourceID, amount))
                return false;

            Cost[resourceID] -= amount;
            // Adds the new crate's time to the possibly negative budget, carrying over the last
            // tick's overshoot, e.g. -0.1 + 2 = 1.9.
            CurrentResourceTime = ConsumeResourceTime + CurrentResourceTime;
            UsedResources.SafeAddOrIncrease(resourceID, amount);

            var usedAmount = UsedResources[resourceID];
            // Reports used plus still-waiting crates against the total, the same figure
            // ForceResourcesUpdate sends.
            ResourceUsed?.Invoke(Structure, resourceID, usedAmount + ResourcesContainer.GetCratesCount(resourceID),
                TotalCost[resourceID]);

            return true;
        }

        void UpdateConstructionProgress(int costSum)
        {
            SetPreviousProgress(Progress);
            // Progress is purely time-based; crates only gate how fast time may accrue.
            Progress = Mathf.Clamp01(TimeConstructing / TimeToConstruct);

            // Forces completion when time is spent and nothing is owed, covering a zero
            // TimeToConstruct where the division gives no usable fraction.
            if (TimeToConstruct - TimeConstructing <= 0 && costSum <= 0)
                Progress = 1;
        }

        void ConsumeAllConstructionResources()
        {
            if (Cost.Sum() <= 0)
                return;

            // Iterates a snapshot of the keys because each call writes back into Cost; a failed
            // removal is only logged and the work still completes.
            foreach (var res in Cost.Keys.ToList())
                if (!UseResourceForConstruction(res, Cost[res]))
                    Debug.LogError("Can't consume construction resources");
        }

        ResourceID GetAvailableResourceForConstruction()
        {
            // Returns the first resource, in dictionary order, that is still owed and has a crate
            // in the container.
            foreach (var cost in Cost)
                if (cost.Value > 0 && ResourcesContainer.GetCratesCount(cost.Key) > 0)
                    return cost.Key;

            return ResourceID.None;
        }

        /// <summary>
        /// Reports a resource whose whole supply (stockrooms, carried by workers, in the
        /// structure's container, already used) falls short of its total, e.g. total 5 with 2
        /// stored, 1 carried, 0 waiting and 1 used gives 4 &lt; 5. Unlike NeedResource, this
        /// compares against TotalCost, not the remaining Cost.
        /// </summary>
        public override ResourceID GetNeedResource()
        {
            foreach (var cost in Cost)
            {
                var storageAmount = StockroomsController.GetResourceQuantity(cost.Key);
                var inHandAmount = ResourcesDispatcher.GetWorkersResourceQuantity(cost.Key);
                var structureContainerAmount = 0f;
                var usedResourcesAmount = 0f;

                if (ResourcesContainer.HasResource(cost.Key))
                    structureContainerAmount += ResourcesContainer.GetResourceQuantity(cost.Key);
                
                if (UsedResources.TryGetValue(cost.Key, out var amount))
                    usedResourcesAmount += amount;

                if(storageAmount + inHandAmount + structureContainerAmount + usedResourcesAmount < TotalCost[cost.Key])
                    return cost.Key;
            }

            return ResourceID.None;
        }

        public override void DeleteWork()
        {
            // An unfinished build gives back every consumed crate through the structure's drop
            // container; a finished one keeps them.
            if (!IsDone)
            {
                foreach (KeyValuePair<ResourceID, int> pair in UsedResources)
                    Structure.DropResourcesContainer.AddCrates(pair.Key, pair.Value);
            }

            UsedResources.Clear();
            base.DeleteWork();
        }

        public void CancelWork()
        {
            DeleteWork();
        }

        /// <summary>
        /// These setters assign without recomputing related values; SetTimeToConstruct, for
        /// instance, leaves ConsumeResourceTime unchanged until the next Restart.
        /// </summary>
        public void SetConsumeResourceTime(float value)
        {
            ConsumeResourceTime = value;
        }

        public void SetTimeConstructing(float value)
        {
            TimeConstructing = value;
        }

        public void SetTimeToConstruct(float value)
        {
            TimeToConstruct = value;
        }

        public void SetCurrentResourceTime(float value)
        {
            CurrentResourceTime = value;
        }

        public void SetPreviousProgress(float value)
        {
            PreviousProgress = value;
        }

        public void SetCancelStatus(bool canCancel)
        {
            CanCancel = canCancel;
        }

    }
}
