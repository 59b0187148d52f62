/*
 * Tracks a unit's current weapon and a default fallback, and turns a weapon that is given up into
 * a resource crate. The crate is either raised through OnReadyToDropCrate or added to a building.
 * The default weapon and the basic melee weapon are never turned into crates. Swapping weapons
 * drops the old one first, so OnWeaponChange can fire twice for one swap: once for the default
 * weapon and once for the new one.
 */
using System;
using Audio;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Units.Equipment;
using UnityEngine;

namespace Gameplay.Units {
  public class WeaponHandler {
    public Weapon Weapon { get; private set; }
    public event Action<Weapon> OnWeaponChange;
    public event Action<ResourceCrate> OnReadyToDropCrate;

    private readonly SoundEffectsHandler _soundEffectsHandler;
    private Weapon _defaultWeapon;

    public Weapon DefaultWeapon => _defaultWeapon;

    /// <summary>
    /// Weapon is still null when the default is first assigned, so no crate is made during
    /// construction.
    /// </summary>
    public WeaponHandler(SoundEffectsHandler soundEffectsHandler) {
      this._soundEffectsHandler = soundEffectsHandler;
      SetDefaultWeapon(ResourcesDataContainer.Instance.GetWeaponById(ResourceID.eq_basic_melee_weapon));
      AssignDefaultWeapon();
    }

    /// <summary>
    /// Returns true whenever the call completes.
    /// </summary>
    public bool AssignWeapon(ResourceID id, bool dropPreviousWeapon = true) {
      Weapon weapon = ResourcesDataContainer.Instance.GetWeaponById(id);
      AssignWeapon(weapon, dropPreviousWeapon);
      return true;
    }

    public void AssignWeapon(Weapon weapon, bool dropPreviousWeapon = true) {
      _soundEffectsHandler.LoadWeaponSound(weapon.ResourceType);
      if (dropPreviousWeapon) {
        DropWeapon();
      }

      Weapon = weapon;
      OnWeaponChange?.Invoke(weapon);
    }

    /// <summary>
    /// Builds a crate for the given weapon without changing the current Weapon.
    /// </summary>
    public void DropWeapon(Weapon weapon) {
      var crate = CreateCrateForDrop(weapon);
      if (crate != null) {
        OnReadyToDropCrate?.Invoke(crate);
      }
    }

    public void DropWeapon() {
      var crate = CreateCrateForDrop();
      if (crate != null) {
        OnReadyToDropCrate?.Invoke(crate);
      }
    }
    
    /// <summary>
    /// The dropped weapon goes straight into the building as resources, and the handler falls back
    /// to the default weapon.
    /// </summary>
    public void DropWeaponTo(Building building) {
      var crate = CreateCrateForDrop();
      if(crate != null) {
        building.AddResourceToBuilding(crate.ResourceID, crate.Quantity);
      }
    }

    /// <summary>
    /// Weapon is set to null before AssignDefaultWeapon runs. The nested drop inside AssignWeapon
    /// then finds no weapon and returns null, so only one crate is made.
    /// </summary>
    private ResourceCrate CreateCrateForDrop() {
      if (Weapon == null || Weapon == _defaultWeapon || Weapon.ResourceType == ResourceID.eq_basic_melee_weapon) {
        return null;
      }

      ResourceCrate resourceCrate = Weapon.GetResourceCrate();
      Weapon = null;
      AssignDefaultWeapon();
      return resourceCrate;
    }

    private ResourceCrate CreateCrateForDrop(Weapon weapon) {
      if (weapon == null || weapon == _defaultWeapon || weapon.ResourceType == ResourceID.eq_basic_melee_weapon) {
        return null;
      }
       
      return weapon.GetResourceCrate();
    }

    /// <summary>
    /// Requires a current weapon and upgrades only from a melee weapon. One unit is removed from
    /// the container before the weapon is assigned, and the replaced weapon is then dropped as a
    /// crate unless it is the default one.
    /// </summary>
    public bool SetBestWeapon(ResourcesContainer resourcesContainer) {
      if (!Weapon.IsMeleeWeapon()) {
        return false;
      }

      var weapon = resourcesContainer.GetBestWeapon();
      if (weapon != null) {
        if (resourcesContainer.RemoveResource(weapon.ResourceType, 1)) {
          AssignWeapon(weapon);
          return true;
        }
      }
      return false;
    }

    public void SetDefaultWeapon(Weapon weapon) {
      _defaultWeapon = weapon; 
    }

    public void AssignDefaultWeapon(bool dropPreviousWeapon = true) {
      AssignWeapon(_defaultWeapon, dropPreviousWeapon);
    }
  }
}
