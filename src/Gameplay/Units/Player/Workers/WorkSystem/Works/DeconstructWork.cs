/*
 * Turns a structure into resource crates over time as workers tear it down, and has workers haul
 * those crates away. The constructor fixes the total yield, either from the building's material
 * config or from the structure's construction costs scaled by remaining health, and spreads crate
 * spawns evenly over the deconstruction time. StartWork then sets the first spawn time and the
 * container capacity, and counts crates already inside as yield. Each Execute call first tries to
 * hand the worker a crate to haul; otherwise it adds the worker's delta to a shared timer, drains
 * health and spawns due crates. Profit shrinks as hauled crates despawn, and the work is done once
 * the timer has run out and no profit is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Workers;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Player.Workers.WorkSystem.Works
{
    public class DeconstructWork : Work
    {
        public event Action<DeconstructWork> OnWorkResumed;

        public Structure Structure => _structure;
        public float TimeDeconstructing { get; private set; }

        public override ScriptableObjectScripts.UI.Employment EmploymentType() =>
            ScriptableObjectScripts.UI.Employment.prof_scavenger;

        /// <summary>
        /// Yield totals as first computed, plus crates found at StartWork. Unlike Profit, this is
        /// not reduced when crates are hauled.
        /// </summary>
        public IReadOnlyDictionary<ResourceID, float> StartingProfit => _startingProfit;
        public bool IsPaused => _isPaused;

        private readonly Dictionary<ResourceID, float> _startingProfit = new();
        /// <summary>
        /// Per resource, the number of crates put into the container (including those found at
        /// StartWork) minus those already hauled away and despawned. It is compared with Profit to
        /// find what is still to spawn.
        /// </summary>
        private Dictionary<ResourceID, float> _spawnedResources = new();

        private readonly Structure _structure;
        private readonly ResourcesDataContainer _resourcesDataContainer;
        private float _timeToDeconstruct;
        private int _startingResourcesCount;
        private ResourcesController _resourcesController;
        /// <summary>
        /// Time between two crate spawns: 60 seconds over 12 crates gives 5.
        /// </summary>
        private float _timeChangeToSpawnResource;
        private bool _isPaused;
        private float _nextResourceSpawnTime;
        /// <summary>
        /// Makes RefreshWorkPositions run only once, the first time progress passes the 0.3 mark.
        /// </summary>
        private bool _refreshedWorkPositions;

        public DeconstructWork(Structure structure, float timeToDeconstruct, int maxWorkers, ResourcesController resourcesController, ResourcesDataContainer resourcesDataContainer, SignalBus signalBus) : base(maxWorkers, signalBus)
        {
            _structure = structure;
            _timeToDeconstruct = timeToDeconstruct;
            _resourcesController = resourcesController;
            _resourcesDataContainer = resourcesDataContainer;

            _isPaused = false;

            if (structure is Building building)
            {
                NearDistance = building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetCircumradius();
                InitializeBuildingProfit(building);
            }
            else
            {
                InitializeStructureProfit();

                // A non-building structure's yield depends on its health, so it is recomputed on
                // every health change until StartWork or ClearStartingProfit unsubscribes.
                _structure.Health.OnHealthUpdated += InitializeStructureProfit;
            }

            // With a positive time and no yield at all, the division gives an infinite interval,
            // so the timer never spawns a crate.
            _startingResourcesCount = GetProfitResourceNum();
            _timeChangeToSpawnResource = _timeToDeconstruct / _startingResourcesCount;
        }

        public override IEnterable Enterable => null;
        
        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            // Past 30% progress, workers of a building stand at random points inside its
            // foundation, picked with the worker's own random source, instead of the structure's
            // usual work positions.
            if (Structure is Building b && InnerNavigationRestored)
            {
                yield return b.RawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetRandomPointInside(worker.GetRandom()).ToVector3XZ();
            }
            else
            {
                foreach (var pos in _structure.GetWorkPositions(worker))
                {
                    yield return pos;
                }
            }
        }

        private bool InnerNavigationRestored => Progress > 0.3f;

        public override Transform GetRelatedTransform() => _structure.transform;

        public override ResourceID GetNeedResource() => ResourceID.None;

        public override WorkStatus Execute(Character worker)
        {
            if (IsDone)
                return WorkStatus.Completed;

            if (_structure is Building building)
                building.ShowHiddenGroups(worker);

            // Hauling comes first: a worker that has just been given a crate adds no
            // deconstruction time this call.
            if (OrderToCarryBackResource(worker))
                return WorkStatus.InProgress;

            // The timer is shared, so each working worker adds its own delta and two workers
            // finish about twice as fast.
            SetTimeDeconstructing(TimeDeconstructing + worker.WorkModule.DeltaTimeExecute);

            UpdateDeconstructionProgress(worker);

            SpawnResources();

            if (InnerNavigationRestored && !_refreshedWorkPositions)
            {
                _refreshedWorkPositions = true;
                RefreshWorkPositions();
            }

            if (Progress < 1f)
            {
                worker.AnimationController.SetSpeed(0f);
                worker.AnimationController.SetWorkAnimation(EmploymentType());
            }
            else
            {
                // Once progress is full, workers only haul the remaining crates, so the work
                // animation and dust stop.
                worker.AnimationController.StopWorkAnimation();
                worker.WorkModule.SetDustPlaying(false);
            }

            return WorkStatus.InProgress;
        }

        public override void DeleteWork()
        {
            base.DeleteWork();

            // Only a work with some progress is marked paused, and ResumeWork later clears that
            // flag.
            if (Progress > 0)
                _isPaused = true;
        }

        public Structure GetDeconstructedStructure() => _structure;

        public void ResumeWork()
        {
            // Listeners hear of the resume before the workplace is reactivated and the pause flag
            // is cleared.
            OnWorkResumed?.Invoke(this);
            ActivateWorkplace();
            _isPaused = false;
        }

        public void StartWork()
        {
            // For a non-building structure, progress is taken from missing health: at 40% health,
            // progress is 0.6 and the timer starts at 0.6 times the full time.
            if (_structure is not Building)
            {
                _structure.Health.OnHealthUpdated -= InitializeStructureProfit;
                Progress = 1f - _structure.Health.GetHealthAmount01();
                SetTimeDeconstructing(Progress * _timeToDeconstruct);
            }

            _nextResourceSpawnTime = TimeDeconstructing + _timeChangeToSpawnResource;

            // Room is made for every expected crate on top of those already held.
            Structure.ResourcesContainer.SetCapacity(Structure.ResourcesContainer.GetCratesCount() +
                                                     _startingResourcesCount);

            foreach (var kvp in Structure.ResourcesContainer.Resources)
            {
                // Crates already in the container count as yield and as already spawned, so the
                // timer never spawns them again.
                if (kvp.Value <= 0)
                    continue;
                
                AddProfit(kvp.Key, kvp.Value);
                _startingProfit.SafeAddOrIncrease(kvp.Key, kvp.Value);
                _spawnedResources.SafeAddOrIncrease(kvp.Key, kvp.Value);
            }
        }

        public void ClearStartingProfit()
        {
            // Stops health changes from refilling starting profit; Profit itself is left as it is.
            _structure.Health.OnHealthUpdated -= InitializeStructureProfit;

            _startingProfit.Clear();
        }

        public void AddStartingProfit(ResourceID resourceID, float amount)
        {
            _startingProfit.SafeAddOrIncrease(resourceID, amount);
        }

        public Dictionary<ResourceData, float> GetProfitResources()
        {
            var result = new Dictionary<ResourceData, float>();

            foreach (var profit in Profit)
            {
                result.SafeAddOrIncrease(_resourcesDataContainer.GetResourceDataByType(profit.Key), profit.Value);
            }

            return result;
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

        private void UpdateDeconstructionProgress(Character worker)
        {
            Progress = Mathf.Clamp01(TimeDeconstructing / _timeToDeconstruct);

            // Each worker removes its share of max health: max 200, delta 0.5 and total time 50
            // take 2 hp. A step that would bring health to zero or below is skipped, so this path
            // never brings health to zero.
            var hpToTake = _structure.Health.GetMaxHealth() *
                           (worker.WorkModule.DeltaTimeExecute / _timeToDeconstruct);

            if (_structure.Health.Hp - hpToTake > 0f)
            {
                _structure.Health.SubtractHp(hpToTake);
            }
        }

        private void SpawnResources()
        {
            // Catches up if the timer jumped past several spawn points: interval 5, next spawn at
            // 10 and timer at 21 give floor(11 / 5) + 1 = 3 crates.
            if (TimeDeconstructing >= _nextResourceSpawnTime)
            {
                int resourcesToSpawn =
                    Mathf.FloorToInt((TimeDeconstructing - _nextResourceSpawnTime) / _timeChangeToSpawnResource) + 1;

                for (int i = 0; i < resourcesToSpawn; i++)
                {
                    InstantiateRandomResource();
                }

                // The schedule restarts from the current timer, so in the example above the next
                // spawn is at 26, not 25.
                _nextResourceSpawnTime = TimeDeconstructing + _timeChangeToSpawnResource;
            }

            // Completion needs both the full time and every profit entry removed by hauling.
            if (TimeDeconstructing >= _timeToDeconstruct && Profit.Count == 0)
            {
                SetDoneState(true);
            }
        }

        /// <summary>
        /// Picks uniformly among resources whose profit still exceeds the crates spawned for them;
        /// returns None once everything is spawned.
        /// </summary>
        private ResourceID GetResourceToSpawn()
        {
            List<ResourceID> notSpawnedResourcesIDs = new();

            foreach (var resource in Profit.Keys)
            {
                if (Profit[resource] - GetSpawnedResourcesCount(resource) > 0)
                    notSpawnedResourcesIDs.Add(resource);
            }

            if (notSpawnedResourcesIDs.Count > 0)
                return notSpawnedResourcesIDs[UnityEngine.Random.Range(0, notSpawnedResourcesIDs.Count)];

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

        /// <summary>
        /// Initializes resources profit for a building.
        /// </summary>
        private void InitializeBuildingProfit(Building building)
        {
            // The material tag selects per-volume rates in the destruction config, and each yield
            // is rounded up: rate 0.01, surface 100 and height 6 give 6. A missing tag, or no
            // entry for the material, falls back to the default rates.
            if (building.RawBuilding.Data.Tags.ContainsKey("building:material"))
            {
                ResourceQuantity[] resources = Configs.GetConfig<BuildingDestructionConfig>()
                    .GetResources(new MapOperator.Runtime.Data.OsmTag("building:material",
                        building.RawBuilding.Data.Tags["building:material"]));

                if (resources != null)
                {
                    foreach (ResourceQuantity resourceQuantity in resources)
                    {
                        float profit = Mathf.CeilToInt(resourceQuantity.value * (float)building.RawBuilding.Data.Surface *
                                                       building.RawBuilding.Data.Height);

                        AddProfit(resourceQuantity.resourceType, profit);
                        _startingProfit.Add(resourceQuantity.resourceType, profit);
                    }

                    return;
                }

                InitializeDefaultProfit();
            }
            else
            {
                InitializeDefaultProfit();
            }
        }

        /// <summary>
        /// Yield per resource is the construction cost scaled by current health and rounded down:
        /// 10 wood at 55% health gives 5. When this runs again from a health change, the old
        /// entries are cleared first, so values are replaced rather than added.
        /// </summary>
        private void InitializeStructureProfit()
        {
            if (_startingProfit.Count > 0)
            {
                _startingProfit.Clear();
                Profit.Clear();
            }

            foreach (var cost in _structure.Draft.ConstructionCosts)
            {
                AddProfit(cost.Key.ResourceType, Mathf.Floor(cost.Value * _structure.Health.GetHealthAmount01()));
                _startingProfit.Add(cost.Key.ResourceType, Mathf.Floor(cost.Value * _structure.Health.GetHealthAmount01()));
            }
        }

        private void InitializeDefaultProfit()
        {
            if (_structure is Building building)
            {
                foreach (ResourceQuantity resourceQuantity in Configs.GetConfig<BuildingDestructionConfig>()
                             .GetResources())
                {
                    float profit = Mathf.CeilToInt(resourceQuantity.value * (float)building.RawBuilding.Data.Surface *
                                                   building.RawBuilding.Data.Height);

                    AddProfit(resourceQuantity.resourceType, profit);
                    _startingProfit.Add(resourceQuantity.resourceType, profit);
                }
            }
        }

        /// <summary>
        /// Each call adds at most one crate to the structure's container and counts it as spawned.
        /// It does nothing once GetResourceToSpawn returns None.
        /// </summary>
        private void InstantiateRandomResource()
        {
            ResourceID resource = GetResourceToSpawn();

            if (resource == ResourceID.None)
                return;

            Structure.ResourcesContainer.AddResource(resource, 1);

            _spawnedResources.SafeAddOrIncrease(resource, 1);
        }

        private bool OrderToCarryBackResource(Character worker)
        {
            // A crate is handed out only to an empty-handed worker with nothing waiting to pick
            // up, and only when some stockroom has room and the container holds crates.
            if (worker.ResourceInHandModule.HaveResource() || worker.ResourceInHandModule.HaveResourceToPickUp ||
                !worker.ResourceInHandModule.DoesAnyStockroomHasFreeSpace() ||
                !Structure.ResourcesContainer.HasResources)
                return false;

            worker.AnimationController.StopWorkAnimation();

            // Walks the container's entries from the last one and gives the worker the first crate
            // that can be removed. The crate's despawn later settles profit.
            for (int i = Structure.ResourcesContainer.Resources.Count - 1; i >= 0; i--)
            {
                if (Structure.ResourcesContainer.RemoveCrate(Structure.ResourcesContainer.Resources.ElementAt(i).Key, out var resource))
                {
                    var newResource = _resourcesController.Create(resource, Vector3.zero, false);
                    newResource.OnResourceDespawned += OnResourceDestroyed;
                    worker.ResourceInHandModule.AssignResource(newResource);

                    return true;
                }  
            }

            return false;
        }

        private void OnResourceDestroyed(Resource resource)
        {
            // Removing the same quantity from Profit and from the spawned counts keeps the
            // remaining-to-spawn difference unchanged.
            RemoveProfit(resource.ResourceCrate.ResourceID, resource.ResourceCrate.Quantity);

            _spawnedResources.SafeRemoveOrDecrease(resource.ResourceCrate.ResourceID,
                resource.ResourceCrate.Quantity);

            // Checked here as well because CanExecute refuses further Execute calls once
            // everything is spawned and the container is empty, so the last despawn must close the
            // work.
            if (TimeDeconstructing >= _timeToDeconstruct && Profit.Count == 0)
            {
                SetDoneState(true);
            }
        }

        /// <summary>
        /// Counts crates by rounding each positive value up: 3 gives 3, 2.5 gives 3 and 0 gives
        /// none.
        /// </summary>
        private int GetProfitResourceNum()
        {
            int count = 0;

            foreach (float value in Profit.Values)
            {
                for (int i = 0; i < value; i++)
                {
                    count++;
                }
            }

            return count;
        }

        public override bool CanExecute()
        {
            if (!base.CanExecute())
                return false;

            // Если это враждебная структура и в ней есть живые враги - то выходим
            if (_structure is IFightable fightable && fightable.ArePlayerEnemiesInside())
                return false;

            // Stays true only while no resource has more profit than crates spawned for it.
            var profitIsSpawned = true;
            foreach (var resource in Profit.Keys)
            {
                if (Profit[resource] - GetSpawnedResourcesCount(resource) > 0)
                    profitIsSpawned = false;
            }

            // Nothing is left to do once progress is full, the container is empty and all profit
            // is spawned.
            if (Progress >= 1f &&
                Structure.ResourcesContainer.GetCratesCount() == 0 &&
                profitIsSpawned)
                return false;

            return true;
        }

        public void SetTimeDeconstructing(float value)
        {
            TimeDeconstructing = value;
        }

        /// <summary>
        /// Zenject factory whose Create takes the structure, time and worker limit; the container
        /// supplies the other constructor arguments.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Structure, float, int, DeconstructWork>
        {
        }
    }
}
