/*
 * Tracks one character's ammunition as a ResourceCrate sized to the current weapon's magazine.
 * Shots subtract from it, and refills come from loose resources, containers or a given quantity,
 * with any surplus reported back. Ammo leaves as crates through OnReadyToDropCrate or goes
 * straight into a building. OnAmmoEnded reports an empty crate with the character, and
 * OnAmmoRestored forwards the crate's restore event until Dispose. SetCurrentWeapon must run
 * before NeedAmmunition, RemoveAmmo or the resource and container refills, since they read the
 * weapon.
 */
using System;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using UnityEngine;
using Serialization;
using Data.Resorces;

namespace Gameplay.Units.Player
{
    using Interfaces;

    public class AmmunitionHandler : IDisposable
    {
        public Action<Character> OnAmmoEnded;
        public Action OnAmmoRestored;
        public Action<ResourceCrate> OnReadyToDropCrate;
        public ResourceCrate Ammunition { get; }

        private Weapon _currentWeapon;
        /// <summary>
        /// Set only while Clear empties the crate; HandleAmmoEnded stays silent while it is set.
        /// </summary>
        private bool _ignoreAmmoEnded;
        private readonly Character _character;

        public bool NeedAmmunition => !Ammunition.IsFull() && _currentWeapon.UsesAmmunition();

        public AmmunitionHandler(Character character)
        {
            _character = character;
            Ammunition = new ResourceCrate(ResourceID.res_ammo, 0);
            Ammunition.OnRestored += InvokeAmmoRestored;
        }

        public void Dispose()
        {
            Ammunition.OnRestored -= InvokeAmmoRestored;
        }
        public void SetCurrentWeapon(Weapon weapon)
        {
            _currentWeapon = weapon;
            UpdateMagazine();
        }

        /// <summary>
        /// Subtracts the weapon's per-shot amount only when ammo remains, but reports the end on
        /// every call that finds the crate empty, including repeated calls.
        /// </summary>
        public void RemoveAmmo()
        {
            if (Ammunition.Quantity > 0)
            {
                RemoveAmmo(_currentWeapon.ammoAmountUsed);
            }

            if (Ammunition.IsEmpty())
                HandleAmmoEnded();
        }

        /// <summary>
        /// Fills up to the crate's free space and returns the rest: with max 1, quantity 0.6 and
        /// 0.5 offered, 0.4 is added and ammoToDrop is 0.1.
        /// </summary>
        public void AddAmmoFromQuantity(float addQuantity, out float ammoToDrop)
        {
            float ammoAvailable = Ammunition.MaxQuantity - Ammunition.Quantity;
            float ammoToAdd = addQuantity;
            float ammoResult = 0;
            
            if (ammoAvailable < ammoToAdd)
            {
                ammoToAdd = ammoAvailable;
                ammoResult = addQuantity - ammoAvailable;
            }

            ammoToDrop = ammoResult;

            AddAmmo(ammoToAdd);
    }

        public void RefillAmmoFromResource(Resource resource)
        {
            if (resource == null)
                return;

            // Only an ammo crate is taken, and only while NeedAmmunition holds; the amount is
            // capped by free space and taken out of the resource, which is destroyed once emptied.
            if (resource.ResourceCrate != null && resource.ResourceCrate.ResourceID == ResourceID.res_ammo &&
                NeedAmmunition)
            {
                var ammoAvailable = Ammunition.MaxQuantity - Ammunition.Quantity;
                var ammoResult = resource.ResourceCrate.Quantity;

                if (ammoAvailable < ammoResult)
                {
                    ammoResult = ammoAvailable;
                }

                AddAmmo(ammoResult);
                resource.ResourceCrate.Subtract(ammoResult);

                if (resource.ResourceCrate.Quantity == 0)
                    resource.Destroy(Resource.DestroyReason.RefilledAmmunition);
            }
        }

        public void RefillAmmoFromContainer(ResourcesContainer resourcesContainer)
        {
            if (!NeedAmmunition)
                return;

            float availableQuantity = resourcesContainer.GetAvailableResourceQuantity(ResourceID.res_ammo);
            float addValue = Ammunition.MaxQuantity - Ammunition.Quantity;

            if (availableQuantity < addValue)
                addValue = availableQuantity;

            if (addValue > .05f) // float errors 
            {
                // Ammo is added only if the container actually gave up the amount.
                if (resourcesContainer.RemoveResource(ResourceID.res_ammo, addValue, false))
                {
                    AddAmmo(addValue);
                }
            }
        }


        public void DropAllAmmo()
        {
            OnReadyToDropCrate?.Invoke(CreateCrateForDrop());
        }

        public void DropAllAmmoTo(Building building)
        {
            ResourceCrate crate = CreateCrateForDrop();
            building.AddResourceToBuilding(crate.ResourceID, crate.Quantity);
        }

        public void DropAmmo(float quantity)
        {
            OnReadyToDropCrate?.Invoke(new ResourceCrate(ResourceID.res_ammo, quantity));
        }

        /// <summary>
        /// Copies the whole stock into a new crate and then empties this handler's own crate, so
        /// ammo is moved rather than duplicated.
        /// </summary>
        private ResourceCrate CreateCrateForDrop()
        {
            ResourceCrate result = new ResourceCrate(ResourceID.res_ammo, Ammunition.Quantity);
            Ammunition.Clear();
            return result;
        }

        private void UpdateMagazine()
        {
            DropOverflowAmmo();
            // The magazine capacity divided by the ammo type's true maximum gives the crate's
            // maximum; overflow is handled before the new maximum is set.
            Ammunition.SetMaxQuantity(_currentWeapon.magazineCapacity / Ammunition.ResourceID.GetTrueMaxQuantity());
        }

        public void SetCapacity(float capacity)
        {
            Ammunition.SetMaxQuantity(capacity);
        }

        private void DropOverflowAmmo()
        {
            // Works in true quantities: with capacity 30 and 40 held, 10 is surplus, which is then
            // divided by GetTrueQuantity(1) to get the crate quantity to drop.
            if (_currentWeapon.magazineCapacity >= Ammunition.GetTrueQuantity())
                return;

            float quantityToDrop = Ammunition.GetTrueQuantity() - _currentWeapon.magazineCapacity;
            quantityToDrop /= Ammunition.GetTrueQuantity(1);
            ResourceCrate resourceCrate = new ResourceCrate(ResourceID.res_ammo, quantityToDrop);

            OnReadyToDropCrate?.Invoke(resourceCrate);
        }

        private void AddAmmo(float value)
        {
            Ammunition.Add(value);
        }

        private void RemoveAmmo(int value)
        {
            Ammunition.SubtractTrueQuantity(value);
        }

        public void SetMaxAmmo()
        {
            Ammunition.Add(1);
        }

        public void Clear()
        {
            _ignoreAmmoEnded = true;
            Ammunition.Clear();
            _ignoreAmmoEnded = false;
        }

        private void HandleAmmoEnded()
        {
            if (_ignoreAmmoEnded)
                return;

            OnAmmoEnded?.Invoke(_character);
        }

        private void InvokeAmmoRestored() => OnAmmoRestored?.Invoke();
    }
}
