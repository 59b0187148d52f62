/*
 * Runs a structure's production cycle as a job for workers. Each Execute call from a worker first
 * refreshes which resource that worker should fetch and puts any carried crate into the
 * structure's container. It then either hands out a stored resource the recipe does not use, or
 * advances the cycle. Advancing means cost crates are consumed when a cycle starts and time
 * accumulates scaled by temperature efficiency. When the cycle completes, profit crates are added,
 * a ProduceResourcesSignal is fired and any queued recipe takes over. A ResourcesDispatcher holds
 * the recipe's cycle cost and tracks workers so fetch orders can be chosen.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.Weather;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers;
using JetBrains.Annotations;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

namespace Gameplay.Production
{
    [UsedImplicitly]
    public class ProductionWork : Work
    {
        public event Action<ProductionData> OnProductionDataChange;
        public event Action OnProductionPaused;
        public event Action OnProductionResumed;

        private readonly ResourcesController _resourcesController;
        private readonly ProductionsData _productionsData;
        private StockroomsController _stockroomsController;
        private WeatherController _weatherController;
        private ProductionData _productionData;
        private ProductionData _nextProductionData;
        /// <summary>
        /// Records whether resume or pause was raised last, so each event fires once per change
        /// rather than on every tick.
        /// </summary>
        private bool _isProducing;

        protected readonly ResourcesDispatcher _resourcesDispatcher;

        public readonly Structure Structure;
        public float CurrentProductionTime { get; private set; }
        public bool IsProducing => _isProducing;
        public static Action<ResourceCrate> OnCreateResource;

        public override Employment EmploymentType()
        {
            return GetWorkplace();
        }

        /// <summary>
        /// Assigning the same reference does nothing. A new recipe clears every worker's fetch
        /// order, so no one keeps fetching for the old cost; it also resets the dispatcher's cost
        /// and raises OnProductionDataChange.
        /// </summary>
        public ProductionData ProductionData
        {
            get => _productionData;
            set
            {
                if (_productionData == value)
                {
                    return;
                }

                _productionData = value;
                ClearNeededResources();
                _resourcesDispatcher.SetCost(_productionData.GetCycleCost());
                OnProductionDataChange?.Invoke(value);
            }
        }

        public ProductionsData Data => _productionsData;
        public ProductionData NextProductionData => _nextProductionData;

        public ProductionWork(Structure structure, ResourcesController resourcesController,
            SignalBus signalBus, StockroomsController stockroomsController, WeatherController weatherController) : base(ProductionsData.GetMaxWorkers(structure), signalBus)
        {
            _resourcesController = resourcesController;
            _stockroomsController = stockroomsController;
            _weatherController = weatherController;

            _productionsData = structure.Draft.ProductionsData;
            Structure = structure;
            // The dispatcher is seeded with the first recipe's cost, so the draft must list at
            // least one production.
            _resourcesDispatcher = new ResourcesDispatcher(_productionsData.productions[0].GetCycleCost(),
                Structure.ResourcesContainer, _stockroomsController);
            // The field starts null, so this assignment returns early in the setter. The loop then
            // picks the first unlocked recipe in list order; if none is unlocked, the work has no
            // recipe and never produces.
            ProductionData = null;
            for (int i = 0; i < _productionsData.productions.Count; i++)
            {
                if (SaveHandler.SaveData.ContentStateController
                    .IsContentUnlocked(_productionsData.productions[i].Id))
                {
                    ProductionData = _productionsData.productions[i];
                    break;
                }
            }

            // The workplace is activated before the signal that asks for MaxWorkers workers.
            ActivateWorkplace();
            signalBus.Fire(new AssignWorkersSignal(this, MaxWorkers));
            _isProducing = false;
        }

        public override IEnterable Enterable => Structure.Enterable;

        /// <summary>
        /// Structures without a workers module report Unemployed, whatever employment type their
        /// draft names.
        /// </summary>
        private Employment GetWorkplace()
        {
            if (Structure.Draft.HasWorkersModule == false)
            {
                return Employment.Unemployed;
            }

            return Structure.Draft.EmploymentType;
        }

        private void UpdateProfit()
        {
            ClearProfit();
            foreach (var profitPart in _productionData.profit)
            {
                AddProfit(profitPart.type, profitPart.amount);
            }
        }

        /// <summary>
        /// Every path returns InProgress; the method advances state instead of reporting
        /// completion.
        /// </summary>
        public override WorkStatus Execute(Character worker)
        {
            if (ProductionData == null)
            {
                if(_isProducing)
                {
                    OnProductionPaused?.Invoke();
                    _isProducing = false;
                }
                return WorkStatus.InProgress;
            }

            // The fetch order is refreshed first, then a carried crate is stored. The carried
            // resource is destroyed only if the container accepted its crate.
            OrderToBringResources(worker);
            if (worker.ResourceInHandModule.HaveResource() &&
                Structure.ResourcesContainer.AddCrate(worker.ResourceInHandModule.Resource.ResourceCrate))
            {
                worker.ResourceInHandModule.Resource.Destroy(Resource.DestroyReason.GivenToProductionWork);
            }

            //Resources to transport
            if (ReturnProductionResource(worker))
            {
                // Carrying an unneeded resource out uses this worker's whole tick, so no
                // production time is added.
                return WorkStatus.InProgress;
            }

            worker.AnimationController.SetWorkAnimation(EmploymentType());

            // Without enough crates a new cycle cannot start. A cycle already under way (time
            // above zero) keeps running, because its cost was consumed when it began.
            if (HasResourcesToProduce() == false && CurrentProductionTime == 0)
            {
                if(_isProducing)
                {
                    OnProductionPaused?.Invoke();
                    _isProducing = false;
                }
                return WorkStatus.InProgress;
            }

            // Zero time marks the start of a cycle, so the cost is consumed once per cycle.
            if (CurrentProductionTime == 0)
            {
                ConsumeCostResources();
            }
            
            if(!_isProducing)
            {
                OnProductionResumed?.Invoke();
                _isProducing = true;
            }
            ProduceResource(worker);
            return WorkStatus.InProgress;
        }

        public void UpdateProgress()
        {
            if (ProductionData == null)
            {
                return;
            }
            // Progress is a fraction of the recipe's production time; for example, 3 of 10 seconds
            // gives 0.3.
            Progress = CurrentProductionTime / ProductionData.GetProductionTime();
        }

        public override bool AddWorker(Character worker)
        {
            if (base.AddWorker(worker))
            {
                // Only workers the base class accepted are registered with the dispatcher and
                // given a fetch order straight away.
                _resourcesDispatcher.AssignWorker(worker);
                OrderToBringResources(worker);
                return true;
            }

            return false;
        }

        protected override void RemoveWorker(int i)
        {
            // Unassigned before the base removal, while index i still names this worker.
            _resourcesDispatcher.UnassignWorker(Workers[i]);
            base.RemoveWorker(i);
        }

        /// <summary>
        /// Returns the first cost resource whose combined amount is short, counting the stockroom,
        /// workers' hands and this container. With a cost of 4 wood and 1 in each place, the total
        /// of 3 is below 4, so wood is returned.
        /// </summary>
        public override ResourceID GetNeedResource()
        {
            if (ProductionData == null)
            {
                return ResourceID.None;
            }

            foreach (var part in ProductionData.cost)
            {
                var stockroom = _stockroomsController.GetResourceQuantity(part.type);
                var inHand = _resourcesDispatcher.GetWorkersResourceQuantity(part.type);
                float inContain = 0;
                if (Structure.ResourcesContainer.HasResource(part.type))
                {
                    inContain = Structure.ResourcesContainer.GetResourceQuantity(part.type);
                }

                var total = stockroom + inHand + inContain;
                if (total < part.amount)
                {
                    return part.type;
                }
            }

            return ResourceID.None;
        }

        private bool HasResourcesToProduce()
        {
            if (ProductionData == null)
            {
                return true;
            }

            foreach (var part in ProductionData.cost)
            {
                // Only crates already in the structure's container count here, unlike in
                // GetNeedResource.
                if (Structure.ResourcesContainer.HasEnoughCrates(part.type, part.amount) == false)
                {
                    return false;
                }
            }

            return true;
        }

        private void OrderToBringResources(Character worker)
        {
            // The dispatcher is asked with a minimum of two when more than one worker is already
            // fetching or carrying, and with one otherwise.
            int minWorkers = 1;
            if (AvailableWorkersToBringResourcesDuringWork() > 1)
            {
                minWorkers = 2;
            }

            ResourceID resourceID =
                _resourcesDispatcher.GetNeededResourceID(minWorkers);

            worker.ResourceInHandModule.SetNeededResourceType(resourceID);
        }

        /// <summary>
        /// Counts workers that are either asking for a resource from base or already holding one.
        /// With 3 workers, 1 of whom does neither, it returns 2.
        /// </summary>
        protected int AvailableWorkersToBringResourcesDuringWork()
        {
            int notBringingResources = 0;
            foreach (Character worker in Workers)
            {
                bool askingFromBase = worker.ResourceInHandModule.NeedResourceFromBase();
                bool haveAResource = worker.ResourceInHandModule.HaveResource();
                if (!askingFromBase && !haveAResource)
                {
                    notBringingResources++;
                }
            }

            return Workers.Count - notBringingResources;
        }

        /// <summary>
        /// Return result of operation and sets resource to worker
        /// </summary>
        private bool ReturnProductionResource(Character worker)
        {
            // A stockroom's container is the stock itself, so nothing in it is carried out.
            if (Structure.ResourcesContainer.HasResources == false || Structure.IsStockroom())
            {
                return false;
            }

            // The first stored resource the recipe does not use is removed as a crate, made into a
            // resource object and given to the worker. The method then returns at once, so
            // enumeration never continues over the changed container.
            foreach (KeyValuePair<ResourceID, float> resource in Structure.ResourcesContainer.Resources)
            {
                if (IsNeeded(resource.Key) == false
                    && Structure.ResourcesContainer.RemoveCrate(resource.Key, out var crate))
                {
                    OnCreateResource?.Invoke(crate);
                    worker.ResourceInHandModule.AssignResource(
                        _resourcesController.Create(crate, Vector3.zero, false, 1));
                    return true;
                }
            }

            return false;
        }

        private bool IsNeeded(ResourceID resourceID)
        {
            // With no recipe nothing is needed, so every stored resource counts as one to carry
            // out.
            if (ProductionData == null)
            {
                return false;
            }

            foreach (var productionDataPart in ProductionData.cost)
            {
                if (resourceID == productionDataPart.type)
                {
                    return true;
                }
            }

            return false;
        }

        private void ProduceResource(Character worker)
        {
            if (ProductionData == null)
            {
                return;
            }

            // Time added is the worker's execute delta scaled by temperature efficiency. For
            // example, 0.5 s at efficiency 0.5 adds 0.25 s, and efficiency 0 halts the cycle.
            SetCurrentProductionTime(CurrentProductionTime + worker.WorkModule.DeltaTimeExecute * GetCurrentTemperatureEfficiency());
            UpdateProgress();

            if (CurrentProductionTime < ProductionData.GetProductionTime())
            {
                return;
            }

            // On completion the profit is added and time and progress drop to zero. Only then does
            // a queued recipe take over, so a queued change waits for the running cycle to finish.
            ProduceResources(ProductionData.profit);
            SetCurrentProductionTime(0);
            UpdateProgress();
            MoveToNextProduction();
        }

        public float GetCurrentTemperatureEfficiency()
        {
            return _productionsData.GetTemperatureEfficiency(_weatherController.CurrentWeather.temperature);
        }

        public void SetCurrentProductionTime(float currentProductionTime)
        {
            CurrentProductionTime = currentProductionTime;
        }

        /// <summary>
        /// Looks a recipe up by Id and either queues it or writes the field directly. Writing
        /// directly skips the setter, so no change event fires and workers' fetch orders are not
        /// cleared. The loop does not break, so the last match wins; an unknown Id changes nothing.
        /// </summary>
        public void SetProductionData(string productionId, bool isNext)
        {
            for (int i = 0; i < Data.productions.Count; i++)
            {
                if (Data.productions[i].Id == productionId)
                {
                    if (isNext)
                    {
                        _nextProductionData = Data.productions[i];
                    }
                    else
                    {
                        _productionData = Data.productions[i];
                        _resourcesDispatcher.SetCost(Data.productions[i].GetCycleCost());
                    }
                }
            }
        }

        private void MoveToNextProduction()
        {
            if (_nextProductionData == null)
            {
                return;
            }

            // Applied through the setter, so the change event fires and fetch orders are reset.
            ProductionData = _nextProductionData;
            _nextProductionData = null;
        }

        /// <summary>
        /// Choosing the current recipe cancels any queued one. Another listed recipe is applied at
        /// once when no cycle time has built up, and queued otherwise: five seconds into a cycle,
        /// picking B queues it until the cycle ends. Recipes are matched by reference, and an
        /// unlisted one only logs a warning.
        /// </summary>
        public void ChangeProduction(ProductionData newProduct)
        {
            if (ProductionData != null && ProductionData == newProduct)
            {
                _nextProductionData = null;
                return;
            }

            foreach (var productionData in _productionsData.productions)
            {
                if (productionData == newProduct)
                {
                    if (CurrentProductionTime == 0)
                    {
                        ProductionData = productionData;
                    }
                    else
                    {
                        _nextProductionData = productionData;
                    }

                    return;
                }
            }

            Debug.LogWarning($"Can't change production type to {newProduct} for {Structure.name}");
        }

        private void ProduceResources(List<ProductionDataPart> productionDataParts)
        {
            foreach (var productionDataPart in productionDataParts)
            {
                Structure.ResourcesContainer.AddCrates(productionDataPart.type, productionDataPart.amount);
            }
            // The signal carries the recipe's own profit list, not a copy of it.
            _signalBus.Fire(new ProduceResourcesSignal(productionDataParts));
        }

        private void ConsumeCostResources()
        {
            if (ProductionData == null)
            {
                return;
            }

            foreach (ProductionDataPart costDataPart in ProductionData.cost)
            {
                Structure.ResourcesContainer.RemoveResource(costDataPart.type, costDataPart.amount, false);
            }
        }

        public bool IsCurrentProduction(ProductionData productionData)
        {
            if (ProductionData == null)
            {
                return false;
            }

            return ProductionData == productionData;
        }

        /// <summary>
        /// Passing null returns true whenever nothing is queued.
        /// </summary>
        public bool IsNextProduction(ProductionData productionData)
        {
            return _nextProductionData == productionData;
        }

        public void CancelNextProduction()
        {
            _nextProductionData = null;
        }

        /// <summary>
        /// Checks every recipe of the draft for a wood cost, not only the current one.
        /// </summary>
        public bool IsUsingWood()
        {
            if (_productionsData == null)
            {
                return false;
            }

            for (int i = 0; i < _productionsData.productions.Count; i++)
            {
                foreach (var costData in _productionsData.productions[i].GetCostPairs())
                {
                    if (costData.Key.ResourceType == ResourceID.res_wood)
                    {
                        return true;
                    }
                }
            }

            return false;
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

        public override bool NeedResource(ResourceID resourceID)
        {
            return IsNeeded(resourceID);
        }

        public override bool HasProfit(ResourceID resourceID)
        {
            // With no recipe there is no profit.
            if (_productionData == null)
            {
                return false;
            }

            foreach (var productionDataPart in _productionData.profit)
            {
                if (resourceID == productionDataPart.type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the same temperature efficiency data as GetCurrentTemperatureEfficiency, reached
        /// through the structure's draft.
        /// </summary>
        public float GetTemperatureProductionEfficiencyModifier()
        {
            return Structure.Draft.ProductionsData.GetTemperatureEfficiency(_weatherController.CurrentWeather
                .temperature);
        }

        /// <summary>
        /// Setting None drops each worker's fetch order; the next Execute or AddWorker call gives a
        /// new one.
        /// </summary>
        private void ClearNeededResources()
        {
            foreach (Character worker in Workers)
            {
                worker.ResourceInHandModule.SetNeededResourceType(ResourceID.None);
            }
        }

        protected override void DecreasesWorkerWorking(Character worker)
        {
            base.DecreasesWorkerWorking(worker);
            // The pause event fires when the last working worker stops while production is
            // running.
            if(_workersWorking.Count == 0 && _isProducing)
            {
                OnProductionPaused?.Invoke();
                _isProducing = false;
            }
        }

        /// <summary>
        /// Zenject factory that builds a ProductionWork for a given structure.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Structure, ProductionWork> { }
    }
}
