/*
 * Merges all stockroom buildings into one shared container whose capacity is the sum of their
 * capacities. A building joins when it is adapted and its contents move into the shared container.
 * It leaves when abandoned, and the capacity then shrinks. Overflow crates are pushed back into a
 * building's own container, split by each resource's share of crates, and random crates cover what
 * rounding leaves. A change in any stockroom's capacity runs the same recalculation. Added
 * resources raise a signal, and scientific material goes to research instead. The class also saves
 * and loads the shared contents and finds the nearest stockroom or HQ.
 */
using System;
using System.Collections.Generic;
using Controllers.Dragging.Strategies;
using Game;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Research;
using Gameplay.Signals;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Serialization;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Random = System.Random;

namespace Controllers
{
    [UsedImplicitly]
    public class StockroomsController : SerializableType
    {
        [Inject]
        private GameConfig _config;

        [Inject]
        private ResearchController _researchController;

        [Inject]
        private SignalBus _signalBus;

        /// <summary>
        /// The contents are saved through InitSerializedObjectInfo and Load, not through JSON
        /// serialization of this property.
        /// </summary>
        [JsonIgnore]
        public ResourcesContainer Container { get; } = new(0, true);

        private readonly List<Building> _stockrooms = new();
        /// <summary>
        /// A reusable snapshot of the resources. The split loop removes resources while it
        /// iterates, so it walks this copy and not Container.Resources.
        /// </summary>
        private readonly Dictionary<ResourceID, float> _resourcesBuffer = new ();


        public StockroomsController(BuildingsController buildingsController)
        {
            BuildingsController.OnBuildingAdapted += AddStockroom;
            buildingsController.OnBuildingAbandon += RemoveStockroom;
            Container.OnResourceAdded += OnResourceAdded;

            Container.SetDragStyle(DragStyle.Placing);
            Container.MarkDraggedResourceAsExchanged();
        }

        private void OnResourceAdded(ResourcesContainer c, ResourceID resourceID, float quantity)
        {
            _signalBus.Fire(new ResourceAddedToStockroomSignal(resourceID, quantity));
            
            // Every added resource is signalled, but only scientific material is sent on to
            // research.
            if (resourceID != ResourceID.res_scientificmaterial)
                return;
            
            _researchController.AddScientificMaterials(quantity);
            // The material is removed right after being credited, so it does not stay in the
            // stockroom.
            Container.RemoveResource(resourceID, quantity, false);
        }

        private void AddStockroom(Building building)
        {
            // Only buildings with a storage module marked as a stockroom are accepted. After the
            // first check, the second comes down to !IsStockroom.
            if (!building.Draft.HasStorageModule)
                return;
            if (building.Draft.HasStorageModule && !building.Draft.IsStockroom)
                return;

            // A repeated adaptation event for the same building is ignored.
            if (_stockrooms.Contains(building))
                return;
            
            _stockrooms.Add(building);
            building.StructureResourceContainer.OnCapacityUpdated += OnStockroomCapacityUpdate;
            
            // Capacity is raised before the building's contents are merged, so the shared
            // container has room for them.
            UpdateCapacity();
            Container.AddFromContainer(building.StructureResourceContainer, true);
        }

        private void RemoveStockroom(Building building)
        {
            // The last stockroom is never removed; it stays registered even when abandoned.
            if (_stockrooms.Count == 1)
            {
                return;
            }
            
            if (!_stockrooms.Remove(building))
                return;

            building.StructureResourceContainer.OnCapacityUpdated -= OnStockroomCapacityUpdate;

            var overflow = UpdateCapacity();
            
            // Overflow from the lost capacity goes into the abandoned building's own container.
            TransformResourceWithProportion(building.StructureResourceContainer, overflow);
        }

        private void OnStockroomCapacityUpdate(ResourcesContainer stockroomResources, int capacity)
        {
            var overflow = UpdateCapacity();
            TransformResourceWithProportion(stockroomResources, overflow);
        }

        private void TransformResourceWithProportion(ResourcesContainer stockroomResources, int amount)
        {
            // An amount of zero or less means nothing overflows, so the method returns early.
            if (amount > 0)
            {
                LogPrinter.PrintLogEditor($"Dropped overflow of resource - {amount}", null, null, true);   
            }
            else
            {
                return;
            }
            int crates = Container.GetCratesCount();

            var cratesDropped = amount;
            
            _resourcesBuffer.Clear();
            foreach(var p in Container.Resources)
                _resourcesBuffer.Add(p.Key, p.Value);
            
            foreach (var p in _resourcesBuffer)
            {
                if (amount <= 0)
                    break;
                
                // Each resource's share of crates, measured before any removal. For example, with
                // 10 crates and an overflow of 4: wood with 6 crates gives round(4*0.6)=2, stone
                // with 4 gives round(4*0.4)=2, and the amount left reaches 0.
                float ratio = (float)Container.GetCratesCount(p.Key) / crates;

                int amountOfRemovingResources = Mathf.RoundToInt(cratesDropped * ratio);
                // cratesDropped keeps the full overflow so every ratio is applied to it, while the
                // clamp keeps the total removed within what is still left.
                amountOfRemovingResources = Mathf.Clamp(amountOfRemovingResources, 0, amount);

                if (amountOfRemovingResources > 0
                    && Container.RemoveResource(p.Key, amountOfRemovingResources, true))
                {
                    LogPrinter.PrintLogEditor($"Dropped resource {p.Key} - {amountOfRemovingResources}", null, null, true);   

                    amount -= amountOfRemovingResources;
                    stockroomResources.ForceAddResource(p.Key, amountOfRemovingResources);
                }
            }

            // Covers what rounding leaves. For example, an overflow of 1 over 4 single-crate
            // resources gives round(0.25)=0 each, so one random crate is moved. The count goes
            // down even when no crate is removed, so the loop ends.
            while (amount > 0)
            {
                if (Container.RemoveRandomCrate(out ResourceCrate crate))
                {
                    stockroomResources.ForceAddResource(crate.ResourceID, crate.Quantity);
                }
                    
                amount--;
            }
          
            _resourcesBuffer.Clear();
        }

        private int UpdateCapacity()
        {
            int minus = GetCapacity();
            // Crates minus capacity; a positive result is overflow. For example, 12 crates with a
            // capacity of 10 gives 2.
            int amount = Container.GetCratesCount() - minus;
            
            Container.SetCapacity(minus, true);

            return amount;
        }
        
        private int GetCapacity()
        {
            int capacity = 0;
            for (int i = 0; i < _stockrooms.Count; i++)
            {
                capacity += _stockrooms[i].StructureResourceContainer.Capacity;
            }

            return capacity;
        }
        
        [CanBeNull]
        public Building GetNearestStockroom(Vector3 position)
        {
            // Only finished buildings or the HQ are candidates; null comes back when none qualify.
            return _stockrooms.GetClosest(position, building => building.IsDone || building.IsHq);
        }

        [CanBeNull]
        public Building GetNearestHq(Vector3 position)
        {
            var minDistance = Mathf.Infinity;
            Building nearestHqBuilding = null;
            
            for (int i = 0; i < _stockrooms.Count; i++)
            {
                if (_stockrooms[i].IsHq)
                {
                    // Squared distance is enough to compare distances and avoids a square root.
                    float distance = Vector3.SqrMagnitude(_stockrooms[i].Position - position);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestHqBuilding = _stockrooms[i];
                    }
                }
            }

            return nearestHqBuilding;
        }

        public float GetWeaponCount()
        {
            float weaponCount = 0f;
            // Checks every ResourceID value and adds up the quantities of those that count as
            // weapons.
            var allResources = (ResourceID[])Enum.GetValues(typeof(ResourceID));
            foreach (var resourceId in allResources)
            {
                if (resourceId.IsWeapon(false))
                    weaponCount += GetResourceQuantity(resourceId);
            }

            return weaponCount;
        }

        public float GetResourceQuantity(ResourceID resourceType) =>
            Container.GetResourceQuantity(resourceType);

        public int GetResourceCratesCount(ResourceID type) =>
            Container.GetCratesCount(type);

        public float GetSpaceLeft() =>
            Container.SpaceLeftInCrates;

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal) =>
            saveSignal.SaveData.Resources = Container.ConvertToResourceQuantityList();

        public override void Load()
        {
            // Load expects an empty container. It logs an error otherwise but still loads on top
            // of what is there.
            if (Container.HasResources)
            {
                Debug.LogError("Resource container contains resource from different sources during loading");
            }

            Container.LoadResources(SaveHandler.SaveData.Resources);
        }
    }
}
