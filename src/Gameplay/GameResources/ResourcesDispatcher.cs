/*
 * Works out which resource type the assigned workers should fetch next to meet a cost per type.
 * The amount still needed for a type is its cost times a multiplier, minus the crates already in
 * the target container and the workers already heading for, picking up or carrying that type. The
 * stockroom quantity then decides which needed type is preferred. Workers are added and removed
 * explicitly, and their counts are rebuilt on each query.
 */
using System.Collections.Generic;
using Gameplay.InGameResources;
using Gameplay.Units.Characters;
using MapOperator.Runtime.Utils.Extensions;
using Controllers;

namespace Gameplay.GameResources
{
    public class ResourcesDispatcher
    {
        /// <summary>
        /// Crate count per type; SetCost replaces the reference, and only its keys are considered.
        /// </summary>
        private Dictionary<ResourceID, int> _cost;
        private readonly HashSet<Character> _workers = new HashSet<Character>();
        private readonly Dictionary<ResourceID, int> _workersResources;
        private readonly ResourcesContainer _resourcesContainer;
        private readonly StockroomsController _stockroomsController;
        
        public ResourcesDispatcher(Dictionary<ResourceID, int> cost, ResourcesContainer resourcesContainer, StockroomsController stockroomsController)
        {
            _cost = cost;
            _resourcesContainer = resourcesContainer;
            _stockroomsController = stockroomsController;
            _workersResources = new Dictionary<ResourceID, int>();
        }

        public void SetCost(Dictionary<ResourceID, int> cost)
        {
            _cost = cost;
        }

        public void AssignWorker(Character worker)
        {
            _workers.Add(worker);
        }
        
        /// <summary>
        /// Returns false and leaves the worker unchanged when nothing is needed.
        /// </summary>
        public bool AssignResource(Character worker)
        {
            ResourceID neededResourceID = GetNeededResourceID();
            if (neededResourceID != ResourceID.None)
            {
                worker.ResourceInHandModule.SetNeededResourceType(neededResourceID);
                return true;
            }
            return false;
        }

        public bool IsProperResourceAssignedToWorker(Character worker)
        {
            return _cost.ContainsKey(worker.ResourceInHandModule.NeededResourceType);
        }

        public void UnassignWorker(Character worker)
        {
            _workers.Remove(worker);
        }
        
        /// <summary>
        /// Returns the first needed type whose stockroom stock is at least costMultiplier. Failing
        /// that, it returns the last needed type seen in enumeration order, or None when nothing is
        /// needed.
        /// </summary>
        public ResourceID GetNeededResourceID(int costMultiplier = 1)
        {
            RefreshWorkersResources();
            ResourceID resourceId = ResourceID.None;
            foreach (var kvp in _cost)
            {
                if (GetNeededAmount(kvp.Key, costMultiplier) > 0)
                {
                    resourceId = kvp.Key;
                    if (_stockroomsController.GetResourceQuantity(kvp.Key) >= costMultiplier)
                    {
                        return resourceId;
                    }
                }
            }

            return resourceId;
        }
        
        /// <summary>
        /// E.g. cost 5, multiplier 1, 2 crates in the container and 1 worker on that type leave 2
        /// needed; the result goes negative when more than enough is on hand.
        /// </summary>
        private int GetNeededAmount(ResourceID resourceID, int costMultiplier)
        {
            int cratesCount = _resourcesContainer.GetCratesCount(resourceID);
            int workers = _workersResources.ContainsKey(resourceID) ? _workersResources[resourceID] : 0;
            int alreadyHaveResources = cratesCount + workers;
            return _cost[resourceID] * costMultiplier - alreadyHaveResources;
        }

        /// <summary>
        /// Each worker counts once and for one type, preferring the assigned needed type, then a
        /// resource targeted for pickup, then the one held.
        /// </summary>
        private void RefreshWorkersResources()
        {
            _workersResources.Clear();
            foreach (var worker in _workers)
            {
                if (worker.ResourceInHandModule.NeededResourceType != ResourceID.None)
                {
                    _workersResources.SafeAddOrIncrease(worker.ResourceInHandModule.NeededResourceType, 1);
                }
                else if (worker.ResourceInHandModule.HaveResourceToPickUp)
                {
                    _workersResources.SafeAddOrIncrease(worker.ResourceInHandModule.ResourceToPickUp.ResourceCrate.ResourceID, 1);
                } 
                else if (worker.ResourceInHandModule.HaveResource())
                {
                    _workersResources.SafeAddOrIncrease(worker.ResourceInHandModule.Resource.ResourceCrate.ResourceID, 1);
                }
            }
        }
        
        /// <summary>
        /// Sums the actual held quantities, whereas RefreshWorkersResources counts workers.
        /// </summary>
        public float GetWorkersResourceQuantity(ResourceID resourceID)
        {
            float quantity = 0;
            foreach (Character worker in _workers)
            {
                if (worker.ResourceInHandModule.Resource != null && worker.ResourceInHandModule.Resource.ResourceCrate.ResourceID == resourceID)
                {
                    quantity += worker.ResourceInHandModule.Resource.ResourceCrate.Quantity;
                }
            }

            return quantity;
        }
    }
}
