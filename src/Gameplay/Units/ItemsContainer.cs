/*
 * Manages the weapon, gear and ammunition a character carries, through one handler for each, and
 * lets drag-and-drop swap them with other containers. The constructor wires the three handlers
 * together: a weapon change is passed on to the ammunition handler, and any crate a handler
 * releases goes to TryToDropCrate, which stores it in the group, a vehicle trunk or a building, or
 * drops it in the world. Pickup and refill methods search the group container, the vehicle trunk
 * and an occupied building in a fixed order. The four drag methods are called in turn as select,
 * check, remove, add and resolve. GetInfo and LoadInfo save and restore the loadout.
 */
using System;
using Audio;
using Controllers.Dragging.Strategies;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Units.Characters;

using Gameplay.Units.Player;
using Unity.Mathematics;
using UnityEngine;

namespace Gameplay.Units
{
    public class ItemsContainer : IDisposable, IDragContainerHandler
    {
        /// <summary>
        /// Snapshot used by GetInfo and LoadInfo; ResourceID.None in Weapon or Gear means nothing
        /// of that kind is restored.
        /// </summary>
        public struct ItemsContainerInfo
        {
            public ResourceID Weapon;
            public ResourceID Gear;
            public float Ammo;
            public float GearQuantity;
        }
        
        private readonly Character _character;

        public AmmunitionHandler AmmunitionHandler { get; private set; }
        public WeaponHandler WeaponHandler { get; }
        public GearHandler GearHandler { get; }

        public event Action OnItemsUpdated;

        public ItemsContainer(Character character, SoundEffectsHandler soundEffectsHandler)
        {
            _character = character;
            // Built first because the weapon handler's OnWeaponChange is routed to it just below.
            AmmunitionHandler = new AmmunitionHandler(_character);
            AmmunitionHandler.OnReadyToDropCrate += TryToDropCrate;
            
            WeaponHandler = new WeaponHandler(soundEffectsHandler);
            WeaponHandler.OnWeaponChange += AmmunitionHandler.SetCurrentWeapon;
            WeaponHandler.OnReadyToDropCrate += TryToDropCrate;
            // Called directly so the ammunition handler knows the weapon present at construction,
            // not only ones reported later through OnWeaponChange.
            AmmunitionHandler.SetCurrentWeapon(WeaponHandler.Weapon);

            GearHandler = new GearHandler();
            GearHandler.OnReadyToDropCrate += TryToDropCrate;
            GearHandler.OnGearEnded += HandleGearEnded;
        }

        /// <summary>
        /// Removes exactly the five subscriptions made in the constructor.
        /// </summary>
        public void Dispose()
        {
            AmmunitionHandler.OnReadyToDropCrate -= TryToDropCrate;
            WeaponHandler.OnWeaponChange -= AmmunitionHandler.SetCurrentWeapon;
            WeaponHandler.OnReadyToDropCrate -= TryToDropCrate;
            GearHandler.OnReadyToDropCrate -= TryToDropCrate;
            GearHandler.OnGearEnded -= HandleGearEnded;
        }

        /// <summary>
        /// Takes at most one thing from a single world resource, checked in order: a weapon only
        /// while a melee weapon is held, gear only while default gear is worn, and ammo only while
        /// a non-melee weapon is held. Returns true when the resource was destroyed or its crate
        /// emptied; ammo taken from a crate that still holds some returns false.
        /// </summary>
        public bool TryTakeFromResource(Resource resource)
        {
            // The same data is looked up twice and cast to each equipment type; a cast that does
            // not match gives null and that branch is skipped.
            var weapon = ResourcesDataContainer.Instance.GetResourceDataByType(resource.ResourceCrate.ResourceID) as global::Gameplay.Units.Equipment.Weapon;
            var gear = ResourcesDataContainer.Instance.GetResourceDataByType(resource.ResourceCrate.ResourceID) as global::Gameplay.Units.Equipment.Gear;
            if (WeaponHandler.Weapon.IsMeleeWeapon() && resource.ResourceCrate.Quantity >= 1 && weapon != null)
            {
                WeaponHandler.AssignWeapon(weapon, true);
                resource.Destroy(Resource.DestroyReason.AssignedAsWeaponToMember);
                OnItemsUpdated?.Invoke();
                return true;
            }

            if (GearHandler.Gear.IsDefaultGear() && resource.ResourceCrate.Quantity > 0 && gear != null)
            {
                GearHandler.AssignGear(gear, resource.ResourceCrate.Quantity, true);
                resource.Destroy(Resource.DestroyReason.AssignedAsGearToMember);
                OnItemsUpdated?.Invoke();
                return true;
            }
            if (!WeaponHandler.Weapon.IsMeleeWeapon() && resource.ResourceCrate.ResourceID == ResourceID.res_ammo)
            {
                AmmunitionHandler.RefillAmmoFromResource(resource);
                if (resource.ResourceCrate.IsEmpty())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the character's draft forbids pickups; with onlyAmmo set, weapon and
        /// gear selection are skipped and only ammo is refilled.
        /// </summary>
        public void TryTakeFromResourceContainer(ResourcesContainer resourcesContainer, bool onlyAmmo = false)
        {
            if(!_character.Draft.CanPickUpItems) return;

            var weaponTook = false;
            var gearTook = false;
            
            if (!onlyAmmo)
            {
                weaponTook = WeaponHandler.SetBestWeapon(resourcesContainer);
                gearTook = GearHandler.SetBestGear(resourcesContainer);
            }

            // Runs after weapon and gear selection in every case, so it works against whatever
            // weapon is held by then.
            AmmunitionHandler.RefillAmmoFromContainer(resourcesContainer);
            
            // Ammo alone does not raise OnItemsUpdated; only a weapon or gear change does.
            if (weaponTook || gearTook) OnItemsUpdated?.Invoke();
        }

        /// <summary>
        /// Runs only when ammo is empty and the character has a group, then tries the group
        /// container, the vehicle trunk and the occupied building in that order, stopping once ammo
        /// is no longer empty.
        /// </summary>
        public void RefillAmmoFromEveryContainer()
        {
            if (AmmunitionHandler.Ammunition.IsEmpty() && _character.Group != null)
            {
                AmmunitionHandler.RefillAmmoFromContainer(_character.Group.ResourcesContainer);
                
                if(AmmunitionHandler.Ammunition.IsEmpty() && _character.Group.VehicleHandler.Vehicle != null)
                    AmmunitionHandler.RefillAmmoFromContainer(_character.Group.VehicleHandler.Vehicle.Trunk);
                
                if(AmmunitionHandler.Ammunition.IsEmpty() && _character.Group.Enterable is Building building)
                    AmmunitionHandler.RefillAmmoFromContainer(building.ResourcesContainer);
            }
        }
        /// <summary>
        /// Same order as the ammo refill. Like that method, this one does nothing without a group.
        /// </summary>
        public void TakeBestGearFromEveryContainer()
        {
            // Same guard pattern as the ammo refill: each later source is tried only while default
            // gear is still worn.
            if (GearHandler.Gear.IsDefaultGear() && _character.Group != null)
            {
                GearHandler.SetBestGear(_character.Group.ResourcesContainer);
                if (GearHandler.Gear.IsDefaultGear() && _character.Group.VehicleHandler.Vehicle != null)
                    GearHandler.SetBestGear(_character.Group.VehicleHandler.Vehicle.Trunk);
                if (GearHandler.Gear.IsDefaultGear() && _character.Group.Enterable is Building building) GearHandler.SetBestGear(building.ResourcesContainer);
            }
        }

        public void TryRefillAmmo(ResourcesContainer resourcesContainer)
        {
            AmmunitionHandler.RefillAmmoFromContainer(resourcesContainer);
        }

        /// <summary>
        /// Weapons that do not use ammunition leave the ammo untouched.
        /// </summary>
        public void TryRemoveAmmo(global::Gameplay.Units.Equipment.Weapon weapon)
        {
            if(!weapon.UsesAmmunition()) return;
            
            AmmunitionHandler.RemoveAmmo();
        }

        public void DropAllItems()
        {
            AmmunitionHandler.DropAllAmmo();
            WeaponHandler.DropWeapon();
            GearHandler.DropGear();
        }

        public void DropAllItemsTo(Building building)
        {
            AmmunitionHandler.DropAllAmmoTo(building);
            WeaponHandler.DropWeaponTo(building);
            GearHandler.DropGearTo(building);
        }

        /// <summary>
        /// Empty crates are ignored. Free space is checked on the group container even when the
        /// crate goes to the vehicle trunk. Without a group, or with a full group container, the
        /// character's own building is tried next; when that is full too, or there is no building,
        /// the crate is dropped in the world.
        /// </summary>
        private void TryToDropCrate(ResourceCrate crate)
        {
            if (crate.IsEmpty()) return;
            if (_character.Group != null && _character.Group.ResourcesContainer.HasFreeSpaceForCrate)
            {
                if (_character.VehicleModule.InVehicle)
                {
                    _character.Group.VehicleHandler.Vehicle.Trunk.AddCrate(crate);
                }
                else
                {
                    _character.Group.ResourcesContainer.AddCrate(crate);
                }
            }

            else if (_character.Enterable is Building building)
            {
                if (building.ResourcesContainer.HasFreeSpaceForCrate)
                {
                    // Handed to the building as an ID and a quantity, not as the crate object.
                    building.AddResourceToBuilding(crate.ResourceID, crate.Quantity);
                }
                else
                {
                    _character.DropCrateAsResource(crate);
                }
            }
            else
            {
                _character.DropCrateAsResource(crate);
            }
        }

        public bool HasAmmo()
        {
            return !AmmunitionHandler.Ammunition.IsEmpty();
        }

        public bool HasDefaultMeleeWeapon()
        {
            return WeaponHandler.Weapon.IsMeleeWeapon();
        }

        public bool HasDefaultGear()
        {
            return GearHandler.Gear.IsDefaultGear();
        }

        /// <summary>
        /// Blocked when the character has no group or the group has item refills blocked.
        /// </summary>
        public void RefillItems(bool onlyAmmo = false)
        {
            if(!CanRefill())
                return;

            TryToRefill(onlyAmmo);
        }

        private bool CanRefill()
        {
            if (_character.Group == null)
            {
                return false;
            }

            return !_character.Group.ItemsRefillBlocked;
        }

        private void TryToRefill(bool onlyAmmo)
        {
            // Goes through the character's ItemsContainer rather than this instance. The vehicle
            // trunk replaces the group container when the group has a vehicle; the occupied
            // building is searched afterwards as a second source.
            _character.ItemsContainer.TryTakeFromResourceContainer(_character.Group.VehicleHandler.HaveVehicle()
                ? _character.Group.VehicleHandler.Vehicle.Trunk
                : _character.Group.ResourcesContainer, onlyAmmo);

            var building = _character.Group.GetOccupiedBuilding();
            if (building != null)
            {
                _character.ItemsContainer.TryTakeFromResourceContainer(building.ResourcesContainer, onlyAmmo);
            }
        }

        /// <summary>
        /// GearQuantity is saved as a fraction of max hp, not as raw hp: 30 of 60 hp gives 0.5.
        /// </summary>
        public ItemsContainerInfo GetInfo()
        {
            ItemsContainerInfo itemsInfo = new ItemsContainerInfo
            {
                Weapon = WeaponHandler.Weapon == null ? ResourceID.None : WeaponHandler.Weapon.ResourceType,
                Gear = GearHandler.Gear == null ? ResourceID.None : GearHandler.Gear.ResourceType,
                Ammo = AmmunitionHandler.Ammunition.Quantity,
                GearQuantity = GearHandler.CurrentGearHp / GearHandler.MaxGearHp
            };
            return itemsInfo;
        }

        public void LoadInfo(ItemsContainerInfo itemsInfo)
        {
            // Weapon is assigned by ID and gear by ID with the saved fraction passed unchanged;
            // ammo is added on top of whatever ammunition is already held.
            if (itemsInfo.Weapon != ResourceID.None) WeaponHandler.AssignWeapon(itemsInfo.Weapon, false);
            if (itemsInfo.Gear != ResourceID.None)
            {
                GearHandler.AssignGear(itemsInfo.Gear, itemsInfo.GearQuantity, true);
                // A restored gear that ends below 1 hp is given 500 more hp.
                if (GearHandler.CurrentGearHp < 1) GearHandler.IncreaseGearHp(500);
            }
            AmmunitionHandler.Ammunition.Add(itemsInfo.Ammo);
        }

        /// <summary>
        /// Tells the drag system that dropping items here swaps them with what the character holds.
        /// </summary>
        public DragStyle GetDragStyle()
        {
            return DragStyle.Swapping;
        }

        /// <summary>
        /// Fills the outgoing set for a drag: a held non-melee weapon is recorded under the
        /// requested ID with quantity 1 together with all current ammo, and worn non-default gear
        /// with its current quantity. A melee weapon or default gear contributes nothing.
        /// </summary>
        public void SelectResourcesForDrag(ResourceID resourceId, float quantity,
            System.Collections.Generic.Dictionary<ResourceID, float> dictResourcesToAdd)
        {
            if (ResourcesDataContainer.Instance.IsWeapon(resourceId) && !WeaponHandler.Weapon.IsMeleeWeapon())
            {
                dictResourcesToAdd.Add(resourceId, 1);
                if (!AmmunitionHandler.Ammunition.IsEmpty()) dictResourcesToAdd.Add(ResourceID.res_ammo, AmmunitionHandler.Ammunition.Quantity);
            }

            if (ResourcesDataContainer.Instance.IsGear(resourceId) && !GearHandler.Gear.IsDefaultGear()) dictResourcesToAdd.Add(resourceId, GearHandler.CurrentGearQuantity);
        }
        /// <summary>
        /// Accepts an empty set, exactly a weapon plus ammo, or one entry that is a weapon, gear,
        /// or ammo the handler needs. Any other mix is refused, for example gear with ammo, or ammo
        /// alone while no more is needed.
        /// </summary>
        public bool CheckIfCanDragWith(System.Collections.Generic.Dictionary<ResourceID, float> dictResourcesToAdd)
        {
            if (dictResourcesToAdd.Count == 0)
            {
                return true;
            }
            
            var containsWeapon = false;
            var containsGear = false;
            var containsAmmo = dictResourcesToAdd.ContainsKey(ResourceID.res_ammo);

            foreach (var item in dictResourcesToAdd)
            {
                if (ResourcesDataContainer.Instance.IsWeapon(item.Key)) containsWeapon = true;
                if (ResourcesDataContainer.Instance.IsGear(item.Key)) containsGear = true;
            }

            if (dictResourcesToAdd.Count == 2 && containsWeapon && containsAmmo)
            {
                return true;
            }

            if (dictResourcesToAdd.Count == 1)
            {
                if (containsWeapon)
                {
                    return true;
                }

                if (containsAmmo && AmmunitionHandler.NeedAmmunition)
                {
                    return true;
                }

                if (containsGear)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removing a weapon also clears ammo, because ammo belongs with the weapon; both fall back
        /// to defaults without the flag the pickup paths pass as true.
        /// </summary>
        public void RemoveResourcesDuringDrag(System.Collections.Generic.Dictionary<ResourceID, float> dictResourcesToRemove)
        {
            var containsWeapon = false;
            var containsGear = false;

            foreach (var item in dictResourcesToRemove)
            {
                if (ResourcesDataContainer.Instance.IsWeapon(item.Key)) containsWeapon = true;
                if (ResourcesDataContainer.Instance.IsGear(item.Key)) containsGear = true;
            }

            if (containsWeapon)
            {
                AmmunitionHandler.Clear();
                WeaponHandler.AssignDefaultWeapon(false);
            }
            if (containsGear) GearHandler.AssignDefaultGear(false);
        }

        /// <summary>
        /// Equips each incoming item and collects whatever it displaces or cannot hold into
        /// dictResourcesToResolve, which ResolveRestOfResources then drops. Dictionary.Add throws
        /// on a key that is already present, so each displaced ID may be added only once.
        /// </summary>
        public void AddResourcesDuringDrag(
            System.Collections.Generic.Dictionary<ResourceID, float> dictResourcesToAdd,
            System.Collections.Generic.Dictionary<ResourceID, float> dictResourcesToResolve)
        {
            foreach (var item in dictResourcesToAdd)
            {
                if (ResourcesDataContainer.Instance.IsWeapon(item.Key))
                {
                    // A melee weapon is not handed back; only a real weapon is returned as one
                    // unit.
                    if(!WeaponHandler.Weapon.IsMeleeWeapon())
                        dictResourcesToResolve.Add(WeaponHandler.Weapon.ResourceType, 1);
                    
                    WeaponHandler.AssignWeapon(item.Key, false);
                    // A newly equipped weapon immediately tries to load ammo from the group
                    // container.
                    if (_character.Group != null) AmmunitionHandler.RefillAmmoFromContainer(_character.Group.ResourcesContainer);
                }

                if (ResourcesDataContainer.Instance.IsGear(item.Key))
                {
                    if (GearHandler.Gear != null && !GearHandler.Gear.IsDefaultGear())
                    {
                        if (GearHandler.Gear.ResourceType == item.Key)
                        {
                            // Equal cases, for gear should put quantity to hp
                            GearHandler.IncreaseGearHp(item.Value, out float remaining);
                            // Only hp that does not fit is passed on: 40 added to gear with room
                            // for 25 leaves 15 to resolve.
                            if (remaining > 0)
                                dictResourcesToResolve.Add(item.Key, remaining);
                        }
                        else
                        {
                            // Different cases, return old gear, assign and push new gear
                            dictResourcesToResolve.Add(GearHandler.Gear.ResourceType, GearHandler.CurrentGearQuantity);
                            GearHandler.AssignGear(item.Key, item.Value, false);
                        }
                    }
                    else
                    {
                        GearHandler.AssignGear(item.Key, item.Value, false);
                    }
                }

                if (item.Key == ResourceID.res_ammo)
                {
                    // Ammo beyond what the handler holds is passed on to be resolved.
                    AmmunitionHandler.AddAmmoFromQuantity(item.Value, out var restAmmo);
                    if (restAmmo > 0) dictResourcesToResolve.Add(ResourceID.res_ammo, restAmmo);
                }
            }
        }

        /// <summary>
        /// Drops each leftover through its handler: weapons and gear are looked up by ID, and ammo
        /// uses the stored amount.
        /// </summary>
        public void ResolveRestOfResources(System.Collections.Generic.Dictionary<ResourceID, float> dictResourcesToResolve)
        {
            foreach (var item in dictResourcesToResolve)
            {
                if(ResourcesDataContainer.Instance.IsWeapon(item.Key)) WeaponHandler.DropWeapon(ResourcesDataContainer.Instance.GetWeaponById(item.Key));
                if(item.Key == ResourceID.res_ammo)  AmmunitionHandler.DropAmmo(dictResourcesToResolve[ResourceID.res_ammo]);
                if (ResourcesDataContainer.Instance.IsGear(item.Key)) GearHandler.DropGear(ResourcesDataContainer.Instance.GetGearById(item.Key), item.Value);
            }
        }

        /// <summary>
        /// Once worn gear runs out, replacement gear is pulled from the group's containers.
        /// </summary>
        private void HandleGearEnded()
        {
            TakeBestGearFromEveryContainer();
        }
    }
}
