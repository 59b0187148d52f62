/*
 * Takes a structure apart over time. Each Execute call adds the worker's execute delta to the
 * elapsed time, turns that time into Progress, removes some structure health and adds resource
 * crates to the structure's container at even intervals. StartWork must run first, because it
 * fills the profit through InitializeStructureProfit and sets the spawn interval and container
 * capacity through RecalculateWorkTime. Before a worker dismantles, it is handed a crate from the
 * container to carry off. The resource objects made this way are tracked, so destroying or
 * dropping them lowers the remaining profit. The work is done once the full time has passed and no
 * profit is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using MapOperator.Runtime.Utils.Extensions;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    public abstract class DisassembleWork : Work
    {
        public event Action<DisassembleWork> OnWorkResumed;

        /// <summary>
        /// Profit recorded when the work started, plus anything added through AddStartingProfit.
        /// </summary>
        protected readonly Dictionary<ResourceID, float> _startingProfit = new();
        /// <summary>
        /// Units per resource counted as already spawned or already in the container; compared with
        /// Profit to decide what can still be spawned.
        /// </summary>
        private Dictionary<ResourceID, float> _spawnedResources = new();
        /// <summary>
        /// Resource objects handed to workers whose destroy and drop events are still subscribed;
        /// kept so the handlers can be removed on deletion.
        /// </summary>
        private List<Resource> _spawnedResourceObjects = new();
        private readonly Structure _structure;
        private int _startingResourcesCount;
        private ResourcesController _resourcesController;
        private float _timeChangeToSpawnResource;
        private float _nextResourceSpawnTime;
        private bool _refreshedWorkPositions;

        public IReadOnlyDictionary<ResourceID, float> StartingProfit => _startingProfit;
        public Structure Structure => _structure;
        /// <summary>
        /// Once progress passes 0.3, the building's interior is treated as reachable, which changes
        /// the work positions.
        /// </summary>
        private bool InnerNavigationRestored => Progress > 0.3f;

        public float TimeDeconstructing { get; private set; }
        public float TimeToDeconstruct { get; private set; }
        public override IEnterable Enterable => null;

        public override Employment EmploymentType()
        {
            return Employment.prof_scavenger;
        }

        public DisassembleWork(Structure structure, float timeToDeconstruct, int maxWorkers,
            ResourcesController resourcesController, SignalBus signalBus) : base(maxWorkers, signalBus)
        {
            _structure = structure;
            TimeToDeconstruct = timeToDeconstruct;
            _resourcesController = resourcesController;
        }

        /// <summary>
        /// For a building past that threshold, yields one random point inside its foundation
        /// polygon, drawn from the worker's random source; otherwise passes through the structure's
        /// own work positions.
        /// </summary>
        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            if (_structure is Building building && InnerNavigationRestored)
            {
                yield return building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon
                    .GetRandomPointInside(worker.GetRandom())
                    .ToVector3XZ();
            }
            else
            {
                foreach (var workPosition in _structure.GetWorkPositions(worker))
                {
                    yield return workPosition;
                }
            }
        }

        public override Transform GetRelatedTransform()
        {
            return _structure.transform;
        }

        public override Vector3 GetPosition()
        {
            return _structure.transform.position;
        }

        public override ResourceID GetNeedResource()
        {
            return ResourceID.None;
        }

        public override WorkStatus Execute(Character worker)
        {
            if (IsDone)
            {
                return WorkStatus.Completed;
            }
            
            if (_structure is Building building)
            {
                building.ShowHiddenGroups(worker);
            }
            
            // When the worker is handed a crate, the tick ends here, so elapsed time, damage and
            // spawning only advance on ticks where this worker carries nothing away.
            if (OrderToCarryBackResource(worker))
            {
                return WorkStatus.InProgress;
            }

            // Elapsed time is raised first so that progress, damage and the spawn check all read
            // the new time.
            SetTimeDeconstructing(TimeDeconstructing + worker.WorkModule.DeltaTimeExecute);
            UpdateDeconstructionProgress(worker);
            SpawnResources();

            // Runs once, on the first tick past the 0.3 threshold, so workers pick up the interior
            // positions.
            if (InnerNavigationRestored && !_refreshedWorkPositions)
            {
                _refreshedWorkPositions = true;
                RefreshWorkPositions();
            }

            // Past full progress the worker only waits for the remaining crates to be carried off,
            // so the work animation and dust stop.
            if (Progress < 1)
            {
                worker.AnimationController.SetSpeed(0);
                worker.AnimationController.SetWorkAnimation(EmploymentType());
            }
            else
            {
                worker.AnimationController.StopWorkAnimation();
                worker.WorkModule.SetDustPlaying(false);
            }

            return WorkStatus.InProgress;
        }

        public override void DeleteWork()
        {
            // A partly dismantled structure that still stands is paused rather than dropped, and
            // the resource subscriptions stay, so crates still in workers' hands keep lowering the
            // profit. In every other case those subscriptions are removed.
            if (!IsDone && _structure.Health.Hp > 0f && Progress > 0f)
            {
                SetPauseState(true);
            }
            else
            {
                for (int i = 0; i < _spawnedResourceObjects.Count; i++)
                {
                    _spawnedResourceObjects[i].OnResourceDestroyed -= RemoveResourceFromWork;
                    _spawnedResourceObjects[i].OnResourceDropped -= RemoveResourceFromWork;
                }
            }

            base.DeleteWork();
        }

        /// <summary>
        /// Unlike DeleteWork, this never pauses: it always deletes through the base class and drops
        /// every resource subscription.
        /// </summary>
        public void ForceDelete()
        {
            base.DeleteWork();

            for (int i = 0; i < _spawnedResourceObjects.Count; i++)
            {
                _spawnedResourceObjects[i].OnResourceDestroyed -= RemoveResourceFromWork;
                _spawnedResourceObjects[i].OnResourceDropped -= RemoveResourceFromWork;
            }
        }

        public Structure GetDeconstructedStructure()
        {
            return _structure;
        }

        public void ResumeWork()
        {
            // OnWorkResumed is raised before the workplace is reactivated and the pause state
            // cleared.
            OnWorkResumed?.Invoke(this);
            ActivateWorkplace();
            SetPauseState(false);
        }

        public virtual void StartWork()
        {
            InitializeStructureProfit();
            // RecalculateWorkTime runs before the container's crates are added to Profit, so the
            // spawn interval is spread only over the profit set by InitializeStructureProfit.
            RecalculateWorkTime();

            // Crates already in the container go into Profit and StartingProfit and are counted as
            // spawned, so SpawnResources does not create them again.
            foreach (KeyValuePair<ResourceID, float> resource in Structure.ResourcesContainer.Resources)
            {
                if (resource.Value > 0)
                {
                    AddProfit(resource.Key, resource.Value);
                    _startingProfit.SafeAddOrIncrease(resource.Key, resource.Value);
                    _spawnedResources.SafeAddOrIncrease(resource.Key, resource.Value);
                }
            }
        }

        public void RecalculateWorkTime()
        {
            // Spreads spawns evenly over the full time. With TimeToDeconstruct 10 and 5 profit
            // units, the interval is 2 and the next spawn comes 2 after the current elapsed time.
            _startingResourcesCount = GetProfitResourceNum();
            _timeChangeToSpawnResource = TimeToDeconstruct / _startingResourcesCount;
            _nextResourceSpawnTime = TimeDeconstructing + _timeChangeToSpawnResource;
            // Capacity is the current crate count plus the profit units, leaving room for every
            // crate still to spawn.
            Structure.StructureResourceContainer.SetCapacity(Structure.ResourcesContainer.GetCratesCount() + _startingResourcesCount);
        }

        public virtual void ClearStartingProfit()
        {
            _startingProfit.Clear();
        }

        public void AddStartingProfit(ResourceID resourceID, float amount)
        {
            _startingProfit.SafeAddOrIncrease(resourceID, amount);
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

        public abstract void InitializeStructureProfit();

        private void UpdateDeconstructionProgress(Character worker)
        {
            // Progress is the elapsed fraction clamped to 0..1. Damage is the same per-tick
            // fraction of max health: max health 100, TimeToDeconstruct 20 and a delta of 0.5 give
            // 2.5.
            Progress = Mathf.Clamp01(TimeDeconstructing / TimeToDeconstruct);
            float damage = _structure.Health.GetMaxHealth() * (worker.WorkModule.DeltaTimeExecute / TimeToDeconstruct);

            // A hit that would bring health to zero or below is skipped, so dismantling alone
            // never removes the last health.
            if (_structure.Health.Hp - damage > 0)
            {
                _structure.Health.SubtractHp(damage, SubtractionHpReason.None);
            }
        }

        private void SpawnResources()
        {
            // Catches up on missed spawns. With an interval of 2, the next spawn at 2 and an
            // elapsed time of 4.5, floor(2.5 / 2) + 1 = 2 crates are added and the next spawn
            // moves to 6.5, counted from the current time rather than the old schedule.
            if (TimeDeconstructing >= _nextResourceSpawnTime)
            {
                int numberOfResourcesToSpawn =
                    Mathf.FloorToInt((TimeDeconstructing - _nextResourceSpawnTime) / _timeChangeToSpawnResource) + 1;

                for (int i = 0; i < numberOfResourcesToSpawn; i++)
                {
                    InstantiateRandomResource();
                }

                _nextResourceSpawnTime = TimeDeconstructing + _timeChangeToSpawnResource;
            }

            // Done only after the full time and once every profit unit has left;
            // RemoveResourceFromWork makes the same check when the last carried resource goes.
            if (TimeDeconstructing >= TimeToDeconstruct && Profit.Count == 0)
            {
                SetDoneState(true);
            }
        }

        /// <summary>
        /// Picks uniformly among resource kinds that still have unspawned profit, not weighted by
        /// amount. It returns None when none remain, and then InstantiateRandomResource adds
        /// nothing.
        /// </summary>
        private ResourceID GetResourceToSpawn()
        {
            List<ResourceID> resourcesPool = new List<ResourceID>();

            foreach (var resource in Profit.Keys)
            {
                if (Profit[resource] - GetSpawnedResourcesCount(resource) > 0)
                {
                    resourcesPool.Add(resource);
                }
            }

            if (resourcesPool.Count > 0)
            {
                return resourcesPool[UnityEngine.Random.Range(0, resourcesPool.Count)];
            }

            return ResourceID.None;
        }

        private float GetSpawnedResourcesCount(ResourceID resource)
        {
            if (_spawnedResources.ContainsKey(resource))
            {
                return _spawnedResources[resource];
            }

            return 0;
        }

        private void InstantiateRandomResource()
        {
            ResourceID resourceID = GetResourceToSpawn();

            if (resourceID != ResourceID.None)
            {
                Structure.ResourcesContainer.AddResource(resourceID, 1);
                _spawnedResources.SafeAddOrIncrease(resourceID, 1);
            }
        }

        private bool OrderToCarryBackResource(Character worker)
        {
            // Returns false, leaving the worker free to dismantle, when the worker already holds a
            // resource or is about to pick one up, when no stockroom has room, or when the
            // container is empty.
            if (worker.ResourceInHandModule.HaveResource() ||
                worker.ResourceInHandModule.HaveResourceToPickUp ||
                !worker.ResourceInHandModule.DoesAnyStockroomHasFreeSpace() ||
                !Structure.ResourcesContainer.HasResources)
            {
                return false;
            }

            worker.AnimationController.StopWorkAnimation();

            // Scans container entries from last to first and takes the first crate it can remove.
            // That crate becomes a resource object at the origin, watched for destroy and drop,
            // and is given to the worker.
            for (int i = Structure.ResourcesContainer.Resources.Count - 1; i >= 0; i--)
            {
                if (Structure.ResourcesContainer.RemoveCrate(Structure.ResourcesContainer.Resources.ElementAt(i).Key,
                        out ResourceCrate resourceCrate))
                {
                    Resource resource = _resourcesController.Create(resourceCrate, Vector3.zero, false);
                    resource.OnResourceDestroyed += RemoveResourceFromWork;
                    resource.OnResourceDropped += RemoveResourceFromWork;
                    _spawnedResourceObjects.Add(resource);
                    worker.ResourceInHandModule.AssignResource(resource);
                    return true;
                }
            }

            return false;
        }

        private void RemoveResourceFromWork(Resource resource)
        {
            // Both handlers are removed first, so each resource is handled once, whether it is
            // destroyed or dropped.
            resource.OnResourceDestroyed -= RemoveResourceFromWork;
            resource.OnResourceDropped -= RemoveResourceFromWork;

            if (_spawnedResourceObjects.Contains(resource))
            {
                _spawnedResourceObjects.Remove(resource);
            }

            // The quantity comes off both Profit and the spawned count, so the gap between them,
            // which decides what can still spawn, is unchanged.
            RemoveProfit(resource.ResourceCrate.ResourceID, resource.ResourceCrate.Quantity);
            _spawnedResources.SafeRemoveOrDecrease(resource.ResourceCrate.ResourceID, resource.ResourceCrate.Quantity);

            if (TimeDeconstructing >= TimeToDeconstruct && Profit.Count == 0)
            {
                SetDoneState(true);
            }
        }

        /// <summary>
        /// Counts whole units, rounding each fractional value up: values 2.5 and 1 give 3 + 1 = 4.
        /// Zero or negative values count nothing.
        /// </summary>
        private int GetProfitResourceNum()
        {
            int amount = 0;

            foreach (float value in Profit.Values)
            {
                for (int i = 0; i < value; i++)
                {
                    amount++;
                }
            }

            return amount;
        }

        public override bool CanExecute()
        {
            if (!base.CanExecute())
            {
                return false;
            }

            // The work is refused while player enemies are inside a fightable structure.
            if (_structure is IFightable fightable && fightable.ArePlayerEnemiesInside())
            {
                return false;
            }

            bool noResourcesToPickUp = true;

            foreach (ResourceID resource in Profit.Keys)
            {
                if (Profit[resource] - GetSpawnedResourcesCount(resource) > 0)
                {
                    noResourcesToPickUp = false;
                }
            }

            // Also refused once progress is full, the container has no crates and nothing is left
            // to spawn.
            if (Progress >= 1f && Structure.ResourcesContainer.GetCratesCount() == 0 && noResourcesToPickUp)
            {
                return false;
            }

            return true;
        }

        public void SetTimeDeconstructing(float value) => TimeDeconstructing = value;
    }
}
