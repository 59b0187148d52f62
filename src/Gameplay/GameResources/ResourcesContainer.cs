/*
 * Stores a float amount for each resource type against a capacity counted in crates, where each
 * type fills as many crates as its amount rounded up. Adds go through a space check built on that
 * crate count, and removals keep a running crate total in step. A parallel exchanged amount per
 * type marks the part that automatic pickup and the best-weapon lookup skip. Whole-crate helpers
 * move resources between containers, and the drag-handler members gather amounts into
 * dictionaries, add what fits and hand the rest back as crates to drop through OnReadyToDrop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.InGameResources;
using Gameplay.Signals;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Pathfinding;
using UnityEngine;
using Controllers.Dragging.Strategies;
using Data.Resorces;

namespace Gameplay.GameResources
{
    public class ResourcesContainer : IDragContainerHandler
    {
        /// <summary>
        /// Amount for each registered type. Only keys present here can be added to, and indexer
        /// lookups throw for a type that was never registered.
        /// </summary>
        private readonly Dictionary<ResourceID, float> _resources = new Dictionary<ResourceID, float>();
        /// <summary>
        /// Part of each type's amount marked as exchanged. RemoveResource keeps it no larger than
        /// the amount, and it is zeroed together with the amount.
        /// </summary>
        private readonly Dictionary<ResourceID, float> _exchangedResources = new Dictionary<ResourceID, float>();
        /// <summary>
        /// Reused scratch list for listing types; AddFromContainer fills this container's buffer
        /// with the other container's types.
        /// </summary>
        private readonly List<ResourceID> _buffer = new List<ResourceID>();
        private readonly bool _blockCapacity;
        private int _capacity;
        /// <summary>
        /// Sum over all types of the amount rounded up, e.g. 2.4 and 0.5 fill 3 + 1 = 4 crates.
        /// ForceAddResource and RemoveResource keep it in step with delta updates instead of
        /// recounting.
        /// </summary>
        private int _usedCapacity;
        public bool HasResources => _usedCapacity > 0;
        public bool HasFreeSpaceForCrate => SpaceLeftInCrates > 0;
        /// <summary>
        /// Counts only wholly free crates, and goes negative once ForceAddResource pushes usage
        /// past capacity.
        /// </summary>
        public int SpaceLeftInCrates => _capacity - GetCratesCount();
        public int Capacity => _capacity;
        public IReadOnlyDictionary<ResourceID, float> Resources => _resources;
        private bool _shouldMarkDraggedResourcesAsExchanged;
        private DragStyle _dragStyle;
        
        public event Action OnResourcesUpdated;
        public Action<ResourceCrate> OnReadyToDrop;
        public event Action<ResourcesContainer, int> OnCapacityUpdated;
        public event Action<ResourcesContainer, ResourceID, float> OnResourceAdded;

        /// <summary>
        /// Registers every ResourceID value. _blockCapacity is set after AssignCapacity, so the
        /// initial capacity is always applied.
        /// </summary>
        public ResourcesContainer(int capacity = 100000000 , bool blockCapacity = false)
        {
            InitializeResourceTypes();
            
            AssignCapacity(capacity);
            _blockCapacity = blockCapacity;
        }

        /// <summary>
        /// Registers only the other container's types, each just before its amount is added. If an
        /// amount doesn't fit, the constructor returns and the remaining types stay unregistered.
        /// </summary>
        public ResourcesContainer(ResourcesContainer otherContainer, int capacity)
        {
            AssignCapacity(capacity);
            foreach (ResourceID resourceID in otherContainer.Resources.Keys)
            {
                _resources.Add(resourceID, 0);
                _exchangedResources.Add(resourceID, 0);
                if (!AddResource(resourceID, otherContainer.Resources[resourceID]))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Only the listed types are accepted later; a duplicate in the list makes Dictionary.Add
        /// throw.
        /// </summary>
        public ResourcesContainer(int capacity, IEnumerable<ResourceID> allowedResources)
        {
            foreach (ResourceID type in allowedResources)
            {
                _resources.Add(type, 0);
                _exchangedResources.Add(type, 0);
            }
            
            AssignCapacity(capacity);
        }
        
        public ResourcesContainer(int capacity, params ResourceID[] allowedResources)
        :this(capacity, allowedResources.AsEnumerable())
        {
            
        }
        
        private void InitializeResourceTypes()
        {
            foreach (ResourceID type in (ResourceID[])Enum.GetValues(typeof(ResourceID)))
            {
                _resources.Add(type, 0);
                _exchangedResources.Add(type, 0);
            }
        }

        public void SetDragStyle(DragStyle dragStyle)
        {
            _dragStyle = dragStyle;
        }

        public void MarkDraggedResourceAsExchanged()
        {
            _shouldMarkDraggedResourcesAsExchanged = true;
        }

        public bool HasEnoughSpace(ResourceID resourceID, float quantity)
        {
            // Fractional amounts are allowed: with 2.6 space left, 2.6 fits but 2.7 does not.
            return SpaceLeftFor(resourceID) - quantity >= 0;
        }
        
        public float SpaceLeftFor(ResourceID resourceID)
        {
            // An unregistered type has no space.
            if (!_resources.TryGetValue(resourceID, out float quantityOnCurrentCrate))
            {
                return 0;
            }
            // Free whole crates plus the unfilled part of this type's last crate. E.g. capacity 5,
            // used 3, this type at 2.4 gives 2 + (3 - 2.4) = 2.6; a whole or zero amount adds
            // nothing extra.
            return SpaceLeftInCrates + (Mathf.CeilToInt(quantityOnCurrentCrate) - quantityOnCurrentCrate);
        }
        
        public int GetCratesCount(ResourceID resourceID)
        {
            // A partly filled crate counts as one, so 2.4 gives 3.
            return Mathf.CeilToInt(_resources[resourceID]);
        }
        
        public int GetFullCratesCount(ResourceID resourceID)
        {
            // Counts whole units only, so 2.4 gives 2.
            return Mathf.FloorToInt(_resources[resourceID]);
        }
        
        public int GetCratesCount()
        {
            return _usedCapacity;
        }

        public bool HasEnoughCrates(ResourceID resourceID, int amount)
        {
            // Uses the rounded-up count, so a 0.4 remainder satisfies a request for one crate.
            return GetCratesCount(resourceID) >= amount;
        }
        
        public bool HasResource(ResourceID resourceId)
        {
            return GetResourceQuantity(resourceId) > 0;
        }

        public bool HasEnoughResource(ResourceID resourceId, float quantity)
        {
            return GetResourceQuantity(resourceId) >= quantity;
        }

        public bool AddCrate([CanBeNull] ResourceCrate resourceCrate)
        {
            if (resourceCrate == null || resourceCrate.IsEmpty())
            {
                Debug.LogError("Not adding empty resourceCrate");
                return false;
            }

            return AddCrates(resourceCrate.ResourceID, resourceCrate.Quantity);
        }
        
        public bool AddCrates(ResourceID resourceID, int quantity)
        {
            return AddCrates(resourceID, (float)quantity);
        }

        /// <summary>
        /// Needs a registered type, at least one wholly free crate and a positive amount. So a
        /// container whose only room is the unfilled part of a crate refuses here, even where
        /// AddResource would accept the amount.
        /// </summary>
        private bool AddCrates(ResourceID resourceID, float quantity)
        {
            if (!_resources.ContainsKey(resourceID))
            {
                return false;
            }
            
            if (!HasFreeSpaceForCrate)
            {
                return false;
            }

            if (quantity <= 0)
            {
                return false;
            }
            
            if (!AddResource(resourceID, quantity))
            {
                return false;
            }

            return true;
        }

        public bool AddResource(ResourceID resourceID, float quantity)
        {
            // Rejects an unregistered type before HasEnoughSpace runs; nothing changes when false
            // is returned.
            if (!_resources.ContainsKey(resourceID) || !HasEnoughSpace(resourceID, quantity))
            {
                return false;
            }
            
            ForceAddResource(resourceID, quantity);

            return true;
        }
        
        /// <summary>
        /// Every path returns true, so callers learn the outcome from toAdd and toDrop. E.g. 2.6
        /// space and 3 requested gives toAdd 2.6 and toDrop 0.4; an unregistered type gives toAdd 0
        /// and toDrop equal to quantity.
        /// </summary>
        public bool AddResourceWithOverflow(ResourceID resourceID, float quantity, out float toAdd, out float toDrop)
        {
            toDrop = 0;
            toAdd = 0;
            if (AddResource(resourceID, quantity))
            {
                toAdd = quantity;
                return true;
            }
            // Reached when the whole amount did not fit or the type is unregistered; in the second
            // case this is 0.
            toAdd = SpaceLeftFor(resourceID);
            if (toAdd >= quantity)
            {
                AddResource(resourceID, quantity);
                toAdd = quantity;
                return true;
            }
            toDrop = quantity - toAdd;
            AddResource(resourceID, toAdd);
            return true;
        }
        
        /// <summary>
        /// Skips the space check, so used capacity may exceed capacity, and an unregistered type
        /// makes the indexer throw. Crate usage moves by the before/after difference of this type's
        /// rounded-up count, e.g. 2.4 plus 0.8 goes from 3 to 4 crates.
        /// </summary>
        public void ForceAddResource(ResourceID resourceID, float quantity)
        {
            int before = GetCratesCount(resourceID);
            _resources[resourceID] += quantity;
            int after = GetCratesCount(resourceID);
            _usedCapacity += after - before;
            OnResourceAdded?.Invoke(this, resourceID, quantity);
            OnResourcesUpdated?.Invoke();
        }

        public void AddFromContainer(ResourcesContainer otherContainer, bool removeFromOther = false)
        {
            // Fills this container's own buffer with the other container's non-empty types.
            otherContainer.GetTypesInContainer(_buffer);
            for (int i = 0; i < _buffer.Count; i++)
            {
                var type = _buffer[i];
                float quantity = otherContainer.Resources[type];
                if (!AddResource(type, quantity))
                {
                    // Falls back to whatever fits. For a type this container doesn't register this
                    // is 0, and the removal below then does nothing, because RemoveResource
                    // rejects 0.
                    quantity = SpaceLeftFor(type);
                    AddResource(type, quantity);
                }
                if (removeFromOther)
                {
                    // Removes exactly what was added here, so the other container keeps any part
                    // that did not fit.
                    otherContainer.RemoveResource(type, quantity);
                }
            }
        }

        /// <summary>
        /// Moves whole crates only and draws down a shared budget. With 4 free crates, the other
        /// holding 2.7 and a budget of 5, 2 crates move and the budget drops to 3. A zero count
        /// makes AddCrates refuse, so nothing moves for that type.
        /// </summary>
        public void AddFromContainer(ResourcesContainer other, ResourceID[] resourcesToAdd, ref int maxAmount)
        {
            if (maxAmount <= 0)
            {
                return;
            }

            for (int i = 0; i < resourcesToAdd.Length; i++)
            {
                if (maxAmount <= 0)
                {
                    return;
                }
                
                ResourceID resourceID = resourcesToAdd[i];
                // The other container's indexer throws if it doesn't register the type.
                int toAdd = Mathf.Min(SpaceLeftInCrates, Mathf.Min(Mathf.FloorToInt(other.Resources[resourceID]), maxAmount));
                if (AddCrates(resourceID, toAdd))
                {
                    maxAmount -= toAdd;
                    // With removeAllIfNeed set, the other container is emptied of the type if it
                    // holds less than toAdd.
                    other.RemoveResource(resourceID, toAdd, true);
                }
            }
        }

        public void AddFromContainer(ResourcesContainer other, ResourceID resourceID, float maxAmount, bool removeFromOther = false)
        {
            if (maxAmount <= 0)
            {
                return;
            }
            
            // Capped by what the other container holds and by maxAmount; if that doesn't fit, the
            // fallback below adds whatever space is left.
            float toAdd = Mathf.Min(other.Resources[resourceID], maxAmount);
            if(!AddResource(resourceID, toAdd))
            {
                toAdd = SpaceLeftFor(resourceID);
                AddResource(resourceID, toAdd);
            }

            if (removeFromOther)
            {
                other.RemoveResource(resourceID, toAdd);
            }
        }
        
        /// <summary>
        /// Fails without change on a non-positive quantity, or on asking for more than is held
        /// unless removeAllIfNeed is set. An unregistered type makes the indexer throw.
        /// </summary>
        public bool RemoveResource(ResourceID resourceID, float quantity, bool removeAllIfNeed = false)
        {
            if (quantity <= 0)
            {
                return false;
            }
            
            if (_resources[resourceID] < quantity)
            {
                if (removeAllIfNeed)
                {
                    // Releases all of the type's crates before zeroing, and clears its exchanged
                    // part too.
                    _usedCapacity -= GetCratesCount(resourceID);
                    _resources[resourceID] = 0;
                    _exchangedResources[resourceID] = 0;
                    OnResourcesUpdated?.Invoke();
                    return true;
                }
                return false;
            }
            
            int before = GetCratesCount(resourceID);
            _resources[resourceID] -= quantity;
            // Keeps the exchanged part no larger than what remains, e.g. 3 held with 2 exchanged,
            // then removing 2, leaves 1 held and 1 exchanged.
            if (_resources[resourceID] < _exchangedResources[resourceID])
            {
                _exchangedResources[resourceID] = _resources[resourceID];
            }
            int after = GetCratesCount(resourceID);
            _usedCapacity += after - before;

            OnResourcesUpdated?.Invoke();

            return true;
        }

        /// <summary>
        /// Returns the first type, in dictionary enumeration order, that holds more than its
        /// exchanged part, or ResourceID.None when no type does.
        /// </summary>
        public ResourceID GetResourceIDThatCanBePickedAutomatically()
        {
            foreach (KeyValuePair<ResourceID,float> kvp in _resources)
            {
                if (kvp.Value - _exchangedResources[kvp.Key] > 0)
                {
                    return kvp.Key;
                }
            }
            
            return ResourceID.None;
        }
        
        /// <summary>
        /// Tries types in dictionary enumeration order and takes one crate from the first that has
        /// any.
        /// </summary>
        public bool RemoveCrate(out ResourceCrate resourceCrate)
        {
            resourceCrate = null;
            foreach (KeyValuePair<ResourceID,float> kvp in _resources)
            {
                if (RemoveCrate(kvp.Key, out resourceCrate))
                {
                    return true;
                }
            }

            return false;
        }
        
        public bool RemoveRandomCrate(out ResourceCrate resourceCrate)
        {
            resourceCrate = null;
            GetTypesInContainer(_buffer);
            
            if (_buffer.Count == 0)
            {
                return false;
            }
            
            // The type is taken from the non-empty list by the GetRandom list extension.
            return RemoveCrate(_buffer.GetRandom(), out resourceCrate);
        }

        /// <summary>
        /// A crate holds at most 1, so 2.4 comes out as 1, 1, then 0.4.
        /// </summary>
        public bool RemoveCrate(ResourceID resourceID, out ResourceCrate resourceCrate)
        {
            resourceCrate = null;
            if (!HasEnoughCrates(resourceID, 1))
            {
                return false;
            }

            float resourceCount = _resources[resourceID];

            if (resourceCount > 1)
            {
                resourceCount = 1;
            }
           
            if (!RemoveResource(resourceID, resourceCount))
            {
                return false;
            }

            resourceCrate = new ResourceCrate(resourceID, resourceCount);
            return true;
        }
        
        /// <summary>
        /// Crates are counted rounding up, so with 2.4 held a request for 3 passes the check, and
        /// the loop removes crates of 1, 1 and 0.4 into removedResources when a list is given.
        /// </summary>
        public bool RemoveCrates(ResourceID resourceID, int amount, List<ResourceCrate> removedResources = null)
        {
            if (!HasEnoughCrates(resourceID, amount))
            {
                return false;
            }

            for (int i = 0; i < amount; i++)
            {
                if (RemoveCrate(resourceID, out ResourceCrate rc))
                {
                    removedResources?.Add(rc);
                }
            }

            return true;
        }

        public float GetResourceQuantity(ResourceID resourceID)
        {
            return _resources[resourceID];
        }
        
        /// <summary>
        /// The amount not marked as exchanged.
        /// </summary>
        public float GetAvailableResourceQuantity(ResourceID resourceID)
        {
            return _resources[resourceID] - _exchangedResources[resourceID];
        }

        /// <summary>
        /// ToList copies the keys so values can be set during the loop; the registered types stay.
        /// </summary>
        public void Clear()
        {
            foreach (var resourceID in _resources.Keys.ToList())
            {
                _resources[resourceID] = 0;
                _exchangedResources[resourceID] = 0;
            }
            _usedCapacity = 0;
            OnResourcesUpdated?.Invoke();
        }

        public void InvokeResourcesUpdated()
        {
            OnResourcesUpdated?.Invoke();
        }

        /// <summary>
        /// Clears the buffer first, then lists the types with a positive amount.
        /// </summary>
        public void GetTypesInContainer(List<ResourceID> buffer)
        {
            buffer.Clear();
            foreach (var item in _resources)
            {
                if (item.Value > 0)
                {
                    buffer.Add(item.Key);
                }
            }
        }

        /// <summary>
        /// Without force, shrinking below the crates in use is refused. Returns true once that
        /// check passes, even when a blocked container leaves _capacity unchanged.
        /// </summary>
        public bool SetCapacity(int capacity, bool force = false)
        {
            if (!force && _usedCapacity > capacity)
            {
                return false;
            }
            AssignCapacity(capacity, force);
            return true;
        }

        /// <summary>
        /// A container built with blockCapacity ignores changes unless forced; OnCapacityUpdated
        /// fires only when the value is assigned.
        /// </summary>
        private void AssignCapacity(int capacity, bool force = false)
        {
            if (_blockCapacity && !force)
            {
                return;
            }

            _capacity = capacity;
            OnCapacityUpdated?.Invoke(this, _capacity);
        }

        #region Weapon

        [CanBeNull]
        public Weapon GetBestWeapon()
        {
            Weapon weaponMaxDamage = null;
            float maxDamage = 0f;
            foreach (KeyValuePair<ResourceID,float> kvp in _resources)
            {
                // Skips types with less than one whole unit, either in total or outside the
                // exchanged part.
                if(kvp.Value < 1 || (kvp.Value - _exchangedResources[kvp.Key]) < 1)
                    continue;
                // The strict comparison starting from 0 keeps the first of equal-damage weapons,
                // and leaves null when no weapon deals positive damage.
                if (ResourcesDataContainer.Instance.GetResourceDataByType(kvp.Key) is Weapon weapon && weapon.Stats.GetDamage() > maxDamage)
                {
                    weaponMaxDamage = weapon;
                    maxDamage = weapon.Stats.GetDamage();
                }
            }
            return weaponMaxDamage;
        }

        #endregion
        
        #region Gear
        
        [CanBeNull]
        public Gear GetBestGear()
        {
            Gear gearMaxDefence = null;
            float maxDefence = 0f;
            foreach (KeyValuePair<ResourceID,float> kvp in _resources)
            {
                // Weights protection by the amount held, so two units of weaker gear can beat one
                // unit of stronger gear; exchanged parts are not excluded here.
                if (ResourcesDataContainer.Instance.GetResourceDataByType(kvp.Key) is Gear gear &&
                    gear.GetCombineProtectionValue() * kvp.Value > maxDefence)
                {
                    gearMaxDefence = gear;
                    maxDefence = gear.GetCombineProtectionValue() * kvp.Value;
                }
            }
            return gearMaxDefence;
        }

        #endregion
        
        public List<ResourceQuantity> ConvertToResourceQuantityList()
        {
            return ResourcesDictionaryToList(Resources);
        }

        /// <summary>
        /// Keeps only positive amounts, in the dictionary's enumeration order.
        /// </summary>
        public static List<ResourceQuantity> ResourcesDictionaryToList(IReadOnlyDictionary<ResourceID, float> resourcesDictionary)
        {
            List<ResourceQuantity> resourceQuantities = new List<ResourceQuantity>();
            if (resourcesDictionary.Count > 0)
            {
                for (int i = 0; i < resourcesDictionary.Count; i++)
                {
                    KeyValuePair<ResourceID, float> keyValuePair = resourcesDictionary.ElementAt(i);
                    if (keyValuePair.Value > 0)
                    {
                        resourceQuantities.Add(new ResourceQuantity(keyValuePair.Key, keyValuePair.Value));
                    }
                }
            }

            return resourceQuantities;
        }

        /// <summary>
        /// Each entry goes through AddCrates, so unregistered types, non-positive values and
        /// entries that arrive when no whole crate is free are skipped without notice.
        /// </summary>
        public void LoadResources(List<ResourceQuantity> resources)
        {
            foreach (var resourceQuantity in resources)
            {
                AddCrates(resourceQuantity.resourceType, resourceQuantity.value);
            }
        }

        public DragStyle GetDragStyle()
        {
            return _dragStyle;
        }

        public void SelectResourcesForDrag(ResourceID resourceId, float quantity, Dictionary<ResourceID, float> dictResourcesToAdd)
        {
            if (resourceId == ResourceID.None) return;
            dictResourcesToAdd.SafeAddOrIncrease(resourceId, quantity);
        }

        /// <summary>
        /// Ignores the dictionary and only checks for one wholly free crate.
        /// </summary>
        public bool CheckIfCanDragWith(Dictionary<ResourceID, float> dictResourcesToAdd)
        {
            return HasFreeSpaceForCrate;
        }

        /// <summary>
        /// Each requested amount is added as far as it fits, and the rest is queued for
        /// ResolveRestOfResources. Once MarkDraggedResourceAsExchanged has been called, added
        /// amounts also count as exchanged; nothing in this class clears that flag.
        /// </summary>
        public void AddResourcesDuringDrag(Dictionary<ResourceID, float> dictResourcesToAdd, Dictionary<ResourceID, float> dictResourcesToResolve)
        {
            foreach (var kvp in dictResourcesToAdd)
            {
                AddResourceWithOverflow(kvp.Key, kvp.Value, out float toAdd, out float toDrop);
                if (_shouldMarkDraggedResourcesAsExchanged)
                {
                    _exchangedResources[kvp.Key] += toAdd;
                }
                if (toDrop > 0)
                {
                    dictResourcesToResolve.SafeAddOrIncrease(kvp.Key, toDrop);
                }
            }
        }

        /// <summary>
        /// The result of each removal is ignored, so a request larger than the held amount leaves
        /// that type unchanged.
        /// </summary>
        public void RemoveResourcesDuringDrag(Dictionary<ResourceID, float> dictResourcesToRemove)
        {
            foreach (var kvp in dictResourcesToRemove)
            {
                RemoveResource(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Each leftover becomes one crate raised through OnReadyToDrop; a leftover above 1 is
        /// logged but still dropped as a single crate.
        /// </summary>
        public void ResolveRestOfResources(Dictionary<ResourceID, float> dictResourcesToResolve)
        {
            foreach (var kvp in dictResourcesToResolve)
            {
                if (kvp.Value > 1)
                {
                    Debug.LogError("The value of drop crate is greater then 1!");
                }
                var resourceCrate = new ResourceCrate(kvp.Key, kvp.Value);
                OnReadyToDrop?.Invoke(resourceCrate);
            }
        }

        /// <summary>
        /// Targets are filled in array order from one shared budget, so later targets get only what
        /// earlier ones left; null entries are skipped.
        /// </summary>
        public void TransferResources(ResourcesContainer[] to, ResourceID[] resourceToTransfer, ref int maxAmount)
        {
            foreach (var container in to)
            {
                container?.AddFromContainer(this, resourceToTransfer, ref maxAmount);
            }
        }
    }
}
