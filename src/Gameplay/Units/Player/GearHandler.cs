/*
 * Tracks the gear a unit wears and its remaining HP, where one crate of a gear holds HpInOneCrate
 * HP. Gear is put on from an id, a container or the default, and topped up with any surplus
 * returned. ReduceGearHp wears it down until it falls back to the default. Gear is taken off as a
 * crate through OnReadyToDropCrate or into a building, but the default gear is never dropped as a
 * crate. Changes are reported through OnGearChange and OnGearHpUpdated, and running out through
 * OnGearEnded.
 */
using System;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Data.Resorces;
using Gameplay.Units.Equipment;
using UnityEngine;
using Serialization;

namespace Gameplay.Units.Player
{
    public class GearHandler
    {
        public event Action<Gear> OnGearChange;
        public event Action<ResourceCrate> OnReadyToDropCrate;
        public event Action<float> OnGearHpUpdated;
        public event Action OnGearEnded;
        public Action OnItemsUpdated;
        public Gear Gear { get; private set; }
        public float CurrentGearHp { get; private set; }

        /// <summary>
        /// Fraction of a full crate: 25 HP left of a 50-HP crate gives 0.5.
        /// </summary>
        public float CurrentGearQuantity => CurrentGearHp / MaxGearHp;
        public float MaxGearHp => Gear.HpInOneCrate;
        public bool IsCurrentGearDefault => Gear.ResourceType == _defaultGear.ResourceType;
        private Gear _defaultGear;

        /// <summary>
        /// Gear is still null here, so the drop inside AssignDefaultGear produces no crate.
        /// </summary>
        public GearHandler()
        {
            SetDefaultGear(ResourcesDataContainer.Instance.GetGearById(ResourceID.eq_wear_default));
            AssignDefaultGear();
        }

        /// <summary>
        /// Returns true whatever the lookup yields.
        /// </summary>
        public bool AssignGear(ResourceID id, float gearCrateQuantity, bool dropPreviousGear = true)
        {
            Gear gear = ResourcesDataContainer.Instance.GetGearById(id);
            AssignGear(gear, gearCrateQuantity, dropPreviousGear);
            return true;
        }

        public void AssignGear(Gear gear, float gearCrateQuantity, bool dropPreviousGear = true)
        {
            if (dropPreviousGear)
                DropGear();

            Gear = gear;
            // Quantity is in crates, so 0.5 of a 50-HP gear starts at 25 HP; MaxGearHp reads the
            // new Gear, which is why Gear is set first.
            CurrentGearHp = gearCrateQuantity * MaxGearHp;
            
            OnGearChange?.Invoke(gear);
            OnGearHpUpdated?.Invoke(CurrentGearHp);
        }

        public void IncreaseGearHp(float hp)
        {
            CurrentGearHp += hp;
            CurrentGearHp = Mathf.Min(CurrentGearHp, MaxGearHp);
            OnGearHpUpdated?.Invoke(CurrentGearHp);
        }

        public void IncreaseGearHp(float gearAddQuantity, out float gearQuantityToDrop)
        {
            // Free space is measured in crates: with 100 max HP and 70 current, 0.3 is free, so
            // offering 0.5 adds 30 HP and returns 0.2 as gearQuantityToDrop.
            float gearAvailable = (MaxGearHp - CurrentGearHp)/MaxGearHp;
            float gearToAdd = gearAddQuantity;
            float gearResult = 0;
            
            if (gearAvailable < gearToAdd)
            {
                gearToAdd = gearAvailable;
                gearResult = gearAddQuantity - gearAvailable;
            }

            gearQuantityToDrop = gearResult;

            IncreaseGearHp(gearToAdd * MaxGearHp);
        }
        

        public void ReduceGearHp(float value)
        {
            CurrentGearHp -= value;

            if (CurrentGearHp > 0)
            {
                OnGearHpUpdated?.Invoke(CurrentGearHp);
            }
            else
            {
                // AssignDefaultGear first drops the spent gear through DropGear with its
                // zero-or-negative quantity; OnGearEnded then follows the change and HP events.
                AssignDefaultGear();
                OnGearEnded?.Invoke();
            }
        }

        public void DropGear(Gear gear, float quantity)
        {
            if (gear == null
                || gear == _defaultGear
                || gear.ResourceType == ResourceID.eq_wear_default)
                return;

            ResourceCrate crateForDrop = gear.GetResourceCrate(quantity);

            if (crateForDrop != null)
                OnReadyToDropCrate?.Invoke(crateForDrop);
        }

        public void DropGear()
        {
            ResourceCrate crateForDrop = CreateCrateForDrop();

            if (crateForDrop != null)
                OnReadyToDropCrate?.Invoke(crateForDrop);
        }

        public void DropGearTo(Building building)
        {
            ResourceCrate crateForDrop = CreateCrateForDrop();
            
            if (crateForDrop != null)
                building.AddResourceToBuilding(crateForDrop.ResourceID, crateForDrop.Quantity);
        }

        private ResourceCrate CreateCrateForDrop()
        {
            if (Gear == null || Gear == _defaultGear || Gear.ResourceType == ResourceID.eq_wear_default)
            {
                return null;
            }

            ResourceCrate result = Gear.GetResourceCrate(CurrentGearQuantity);
            // Gear is cleared before AssignDefaultGear so that its nested DropGear finds nothing
            // to drop; otherwise this method would call itself again without end.
            Gear = null;
            AssignDefaultGear();
            return result;
        }

        /// <summary>
        /// Worn non-default gear is topped up from the container with at most one crate of its own
        /// type, and any surplus goes back. Otherwise the container's best gear is put on with up
        /// to one crate. Returns true only when a removal from the container succeeded.
        /// </summary>
        public bool SetBestGear(ResourcesContainer resourcesContainer)
        {
            if (Gear != null && !Gear.IsDefaultGear())
            {
                if (resourcesContainer.HasResource(Gear.ResourceType))
                {
                    float availableQuantity = resourcesContainer.GetResourceQuantity(Gear.ResourceType);
                    availableQuantity = Mathf.Min(availableQuantity, 1);

                    if (resourcesContainer.RemoveResource(Gear.ResourceType, availableQuantity, false))
                    {
                        IncreaseGearHp(availableQuantity, out float dropQuantity);
                        resourcesContainer.AddResource(Gear.ResourceType, dropQuantity);
                        
                        return true;
                    }
                }
            }
            else
            {
                Gear bestGear = resourcesContainer.GetBestGear();

                if (bestGear != null)
                {
                    float availableQuantity = resourcesContainer.GetResourceQuantity(bestGear.ResourceType);
                    availableQuantity = Mathf.Min(availableQuantity, 1);

                    if (resourcesContainer.RemoveResource(bestGear.ResourceType, availableQuantity, false))
                    {
                        AssignGear(bestGear, availableQuantity);
                        return true;
                    }
                }
            }

            return false;
        }
        public void SetDefaultGear(Gear gear)
        {
            _defaultGear = gear;
        }
        public void AssignDefaultGear(bool dropPreviousGear = true)
        {
            AssignGear(_defaultGear, 100, dropPreviousGear);
        }
    }
}
