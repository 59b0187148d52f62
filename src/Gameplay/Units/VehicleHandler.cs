/*
 * Manages a group's link to a vehicle through three references: Vehicle is the one the group
 * rides, VehicleToTake is one being taken over, and VehicleWaiting is one left parked to come back
 * to. TakeVehicle builds take-over progress until AssignVehicle runs. AssignVehicle sets
 * ownership, subscribes to health and fuel events, moves the group's carried resources into the
 * trunk and may queue orders back to the last visited building. UnassignVehicle undoes those
 * subscriptions and hands control back to the group's own movement. AssignVehicle and
 * UnassignVehicle must stay paired, since each event handler added by one is removed only by the
 * other.
 */
using System;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.MapLayers;
using Gameplay.Units.Characters;
using Gameplay.Units.Icons;
using Gameplay.Units.Orders;
using Gameplay.Vehicles;
using ModestTree;
using Sirenix.Utilities;
using UI.InfoPanels;
using UnityEngine;

namespace Gameplay.Units {
  public class VehicleHandler : MonoBehaviour {
    [SerializeField]
    Group Group;

    public Vehicle Vehicle { get; private set; }
    public Vehicle VehicleWaiting { get; set; }
    public bool IsWalkingGroup => !HaveVehicle();
    public Vehicle VehicleToTake { get; set; }
    public bool CanLeaveVehicle { get; set; }
    /// <summary>
    /// Seconds of take-over done so far; rebuilt from the vehicle's stored fraction on every
    /// TakeVehicle call.
    /// </summary>
    private float _progresOfTakeVehicle;
    private float _takeVehicleTime;

    /// <summary>
    /// Inclusive distance, in world units, within which the group counts as having reached a
    /// vehicle to take.
    /// </summary>
    const float TakingVehicleRange = 5f;

    public event Action<Vehicle> OnVehicleChanged;
    public event Action<Group, Vehicle> OnGroupEnteredVehicle;
    public event Action<Group, Vehicle> OnGroupExitedVehicle;

    public bool HaveVehicle() {
      return Vehicle != null;
    }

    /// <summary>
    /// Stops the group's movement before the switch, and clears VehicleToTake so a take-over in
    /// progress cannot assign again.
    /// </summary>
    public void AssignVehicle(Vehicle vehicle) {
      this.Group.Movement.StopMoving();
      SetVehicle(vehicle);
      VehicleToTake = null;
      switch (vehicle.VehicleState) {
        case Vehicle.VehicleStates.Recovered:
          this.Group.Radio.SayVehicleTakenOver();
          break;
      }

      // Clears the previous owner's parked-vehicle reference before ownership moves, so that group
      // stops treating this vehicle as its own waiting one.
      if (vehicle.Owner != null) {
        vehicle.Owner.VehicleHandler.ResetWaitingVehicle();
      }

      SetVehicleOwner(vehicle, this.Group);
      this.Group.SetIcon(GroupIconType.Vehicle, this.Group.Draft.SpecificViewLayerType);
      this.Group.UpdateGroupCount();
      VehicleWaiting = null;
      // A vehicle that was parked stops being marked as waiting once it is ridden again.
      Vehicle.IsWaiting = false;
      vehicle.Highlight();
      vehicle.Health.OnHealthUpdated += UpdateVehicleIconHp;
      vehicle.Health.OnDeath += LeaveBrokenVehicle;
      vehicle.Fuel.OnChangeQuantity += UpdateVehicleIconFuel;
      vehicle.Fuel.OnFuelEmpty += this.Group.Radio.SayNoFuel;
      UpdateVehicleIconFuel();
      OnVehicleChanged?.Invoke(Vehicle);
      foreach (var character in this.Group.Characters) {
        character.VehicleModule.EnterVehicle(vehicle);
      }

      OnGroupEnteredVehicle?.Invoke(this.Group, Vehicle);
      this.Group.LightsController.TurnOnVehicleLightsWithTimeOfDayCheck();
      Vehicle.gameObject.tag = "SquadInVehicle";
      // Movement passes to the vehicle while riding; UnassignVehicle ends with the group moving on
      // its own again.
      this.Group.Movement.enabled = false;
      Vehicle.AddToTrunkFromContainer(this.Group.ResourcesContainer);
      // Both checks run in turn. If the first queues a trip to an unfinished building, it clears
      // LastVisitedBuilding, so the second sees null and returns false. The info panel is
      // refreshed only when neither check queued an order.
      bool notReturningToBuilding = !CheckReturningToBuildingForResources(this.Group.LastVisitedBuilding);
      if (CheckTakingResourcesFromVehicleToBuilding(this.Group.LastVisitedBuilding)) {
        notReturningToBuilding = false;
      }
      if (notReturningToBuilding) {
        this.Group.RefreshInfoPanelAfterVehicleTaking();
      }

      this.Group.RefreshCirclesColor();
    }

    private void SetVehicle(Vehicle vehicle) {
      Vehicle = vehicle;
    }

    /// <summary>
    /// Does nothing without a vehicle. With isVehicleWaiting true, the vehicle is kept as
    /// VehicleWaiting and flagged as waiting. With false, it is released with IsWaiting cleared.
    /// </summary>
    public void UnassignVehicle(bool isVehicleWaiting) {
      if (!HaveVehicle()) {
        return;
      }

      Vehicle.Movement.StopMoving();
      Vehicle.VehicleChatter.StopEngineSound();
      Vehicle.IsWaiting = false;
      if (isVehicleWaiting) {
        VehicleWaiting = Vehicle;
        Vehicle.IsWaiting = true;
      }

      Vehicle.Unhighlight();
      foreach (Character character in this.Group.Characters) {
        character.VehicleModule.ExitVehicle();
      }
      OnGroupExitedVehicle?.Invoke(this.Group, Vehicle);
      this.Group.LightsController.TurnOffVehicleLights();
      Vehicle.gameObject.tag = "Untagged";
      Vehicle.Health.OnHealthUpdated -= UpdateVehicleIconHp;
      Vehicle.Health.OnDeath -= LeaveBrokenVehicle;
      Vehicle.Fuel.OnChangeQuantity -= UpdateVehicleIconFuel;
      Vehicle.Fuel.OnFuelEmpty -= this.Group.Radio.SayNoFuel;
      if(Vehicle.Movement.IsMoving()) {
        Vehicle.StopMoving();
      }
      AbandonVehicle(Vehicle);
      this.Group.RefreshInfoPanelAfterVehicleLeaving();
      // The reference is kept before clearing so that OnVehicleChanged reports the vehicle just
      // left, while AssignVehicle reports the new one.
      Vehicle vehicle = Vehicle;
      ResetVehicle();
      this.Group.SetIcon(GroupIconType.Human, this.Group.Draft.SpecificViewLayerType);
      OnVehicleChanged?.Invoke(vehicle);
      this.Group.UpdateGroupCount();
      // If the open info panel shows this group, it is closed and the group is unselected and
      // selected again.
      var squadPanelInfo = MonoBehaviourSingleton<Controllers.InfoPanelController>.Instance.CurrentDisplayedPanel as SquadPanelInfo;
      if (squadPanelInfo != null && squadPanelInfo.Squad == this.Group) {
        MonoBehaviourSingleton<Controllers.InfoPanelController>.Instance.CloseCurrentPanel(
          MonoBehaviourSingleton<Controllers.InfoPanelController>.Instance.CurrentDisplayedPanel);
        this.Group.SelectionHandler.Unselect();
        this.Group.SelectionHandler.Select(false);
      }

      this.Group.RefreshCirclesColor();
      this.Group.Movement.MoveToEnterable();
    }

    private void ResetVehicle() {
      SetVehicle(null);
    }

    /// <summary>
    /// Unity's bool conversion treats a destroyed vehicle like null, so only a live parked vehicle
    /// has its waiting flag cleared.
    /// </summary>
    public void ResetWaitingVehicle() {
      if (VehicleWaiting) {
        VehicleWaiting.IsWaiting = false;
        VehicleWaiting = null;
      }
    }

    public void AbandonVehicle(Vehicle vehicle) {
      SetVehicleOwner(vehicle, null);
    }

    private void SetVehicleOwner(Vehicle vehicle, Group owner) {
      vehicle.AssignOwner(owner);
    }

    void UpdateVehicleIconHp() {
    }

    /// <summary>
    /// Shows fuel as a fraction only for player groups; for example, 30 fuel of 120 capacity gives
    /// 0.25. Requires a current vehicle.
    /// </summary>
    void UpdateVehicleIconFuel() {
      if (this.Group.Fraction == Fraction.Player) {
        this.Group.Pointer.SetProgress(Vehicle.Fuel.FuelQuantity / Vehicle.Fuel.FuelCapacity);
      }
    }

    /// <summary>
    /// The target and the vehicle are read before UnassignVehicle clears Vehicle. When the target
    /// is a stockroom, the trunk's contents then move into the group's own container.
    /// </summary>
    public void LeaveWaitingVehicle() {
      Assert.IsNotNull(this.Group.Movement.EnterableTarget);
      IEnterable enterableTarget = this.Group.Movement.EnterableTarget;
      Vehicle vehicle = Vehicle;
      UnassignVehicle(true);
      if (enterableTarget.IsStockroom()) {
        TakeResourcesFromVehicle(vehicle);
      }
    }

    /// <summary>
    /// Does nothing for a null vehicle or an empty trunk.
    /// </summary>
    public void TakeResourcesFromVehicle(Vehicle vehicle) {
      if (vehicle == null) {
        return;
      }

      if (!vehicle.Trunk.HasResources) {
        return;
      }

      this.Group.ResourcesContainer.AddFromContainer(vehicle.Trunk);
    }

    public void TakeResourcesFromVehicle() {
      TakeResourcesFromVehicle(Vehicle);
    }

    public void EnterVehicleToEnterable() {
      this.Group.Characters.ForEach((ch) => { ch.Enter(this.Group.Movement.EnterableTarget); });
    }

    public void ExitVehicleFromEnterable() {
      foreach (Character character in this.Group.Characters) {
        character.Movement.SetTarget(null);
      }
    }

    /// <summary>
    /// Runs from the vehicle's OnDeath: marks it broken and unassigns it without keeping it as a
    /// waiting vehicle.
    /// </summary>
    void LeaveBrokenVehicle() {
      this.Group.Radio.SayVehicleDestroyed();
      Vehicle.MarkBroken();
      UnassignVehicle(false);
    }

    /// <summary>
    /// Applies only to a finished stockroom with a storage module, crate space and a non-empty
    /// trunk. It puts a move to that building first and clears LastVisitedBuilding so the building
    /// is not used again.
    /// </summary>
    private bool CheckTakingResourcesFromVehicleToBuilding(Building building) {
      if (building == null || !building.Draft.HasStorageModule || !building.Draft.IsStockroom) {
        return false;
      }

      if (building.IsDone && building.ResourcesContainer.HasFreeSpaceForCrate && HaveVehicle() &&
          Vehicle.Trunk.HasResources) {
        this.Group.OrdersHandlers.AddFirstOrder(new MoveToBuildingOrder(this.Group.LastVisitedBuilding));
        this.Group.LastVisitedBuilding = null;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Requires a current vehicle. For an unfinished, non-adapting building holding resources that
    /// can be picked up automatically, a trip back is queued if the trunk or the group has crate
    /// space. If the building's crates also fit in their combined free space, a move to the vehicle
    /// is queued as well; for example, 3 crates against 2 free in the trunk plus 2 in the group
    /// gives 3 &lt; 4. The building move is added afterwards as the first order.
    /// </summary>
    private bool CheckReturningToBuildingForResources(Building building) {
      if (building != null && !building.IsDone && !building.IsAdapting && building.ResourcesContainer.HasResources &&
          building.ResourcesContainer.GetResourceIDThatCanBePickedAutomatically() != ResourceID.None) {
        if (Vehicle.Trunk.HasFreeSpaceForCrate || this.Group.ResourcesContainer.HasFreeSpaceForCrate) {
          if (building.ResourcesContainer.GetCratesCount() <
              Vehicle.Trunk.SpaceLeftInCrates + this.Group.ResourcesContainer.SpaceLeftInCrates) {
            this.Group.OrdersHandlers.AddOrderMoveToVehicle(Vehicle);
          }

          this.Group.OrdersHandlers.AddFirstOrder(new MoveToBuildingOrder(this.Group.LastVisitedBuilding));
          this.Group.LastVisitedBuilding = null;
          return true;
        }
      }

      // When nothing is queued, an unfinished last visited building is forgotten.
      if (this.Group.LastVisitedBuilding != null && !this.Group.LastVisitedBuilding.IsDone) {
        this.Group.LastVisitedBuilding = null;
      }

      return false;
    }
    
    /// <summary>
    /// True when the parked vehicle still carries resources, the group carries none and the group
    /// is entering a stockroom.
    /// </summary>
    public bool CheckReturningToVehicleForResources(IEnterable building) {
      return HaveVehicleWaiting() &&
             VehicleWaiting.Trunk.HasResources && 
             !this.Group.ResourcesContainer.HasResources && 
             building.IsStockroom();
    }
    
    /// <summary>
    /// True when the parked vehicle and the group are both empty, no orders remain and the building
    /// is a stockroom.
    /// </summary>
    public bool CheckForgetingAboutLeftVehicle(IEnterable building) {
      return HaveVehicleWaiting() &&
             !VehicleWaiting.Trunk.HasResources && 
             !this.Group.ResourcesContainer.HasResources &&
             this.Group.OrdersHandlers.IsOrderQueueEmpty && building.IsStockroom();
    }

    public bool HaveVehicleToTake() {
      return this.Group.OrdersHandlers.CurrentOrder is TakeVehicleOrder;
    }

    public bool HaveVehicleWaiting() {
      return VehicleWaiting != null;
    }

    /// <summary>
    /// The progress argument is added time, not a fraction. It returns early without a target or
    /// while the target has repair work.
    /// </summary>
    public void TakeVehicle(float progress) {
      if (VehicleToTake == null) {
        return;
      }

      if (VehicleToTake.RepairWork != null) {
        return;
      }

      if (_progresOfTakeVehicle == 0) {
        this.Group.VehicleHandler.OpenCarAnimationSoldier();
      }

      // Recovered vehicles use the take time, broken-down ones use the repair time, and any other
      // state needs no time at all.
      if (VehicleToTake.VehicleState == Vehicle.VehicleStates.Recovered) {
        _takeVehicleTime = VehicleToTake.Data.TakeVehicleTime;
      } else if (VehicleToTake.VehicleState == Vehicle.VehicleStates.BrokenDown) {
        _takeVehicleTime = VehicleToTake.Data.RepairVehicleTime;
      } else {
        _takeVehicleTime = 0;
      }

      // Progress is rebuilt from the fraction stored on the vehicle, then the new time is added
      // and clamped. For example, a take time of 4 with 0.5 stored gives 2 seconds; adding 0.5
      // gives 2.5, so the recovery fraction becomes 0.625.
      _progresOfTakeVehicle = VehicleToTake.ProgressOfTakingVehicle * _takeVehicleTime;
      _progresOfTakeVehicle += progress;
      _progresOfTakeVehicle = Mathf.Clamp(_progresOfTakeVehicle, 0, _takeVehicleTime);


      if (_takeVehicleTime == 0) {
        VehicleToTake.SetRecoveryProgress(1);
      } else {
        VehicleToTake.SetRecoveryProgress(_progresOfTakeVehicle / _takeVehicleTime);
      }

      // Completes only when the group has no vehicle. A zero take time completes on the first
      // call, because 0 >= 0.
      if (_progresOfTakeVehicle >= _takeVehicleTime && Vehicle == null) {
        AssignVehicle(VehicleToTake);
      } else {
        this.Group.Pointer.SetProgress(_progresOfTakeVehicle / _takeVehicleTime);
      }
    }

    /// <summary>
    /// True only while the current order is a TakeVehicleOrder whose target lies within
    /// TakingVehicleRange.
    /// </summary>
    public bool ReachedVehicle() {
      if (HaveVehicleToTake() && this.Group.OrdersHandlers.CurrentOrder is TakeVehicleOrder &&
          IsInTakingVehicleRange(this.Group.OrdersHandlers.CurrentOrder.GetTargetPosition())) {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Uses straight-line distance; for example, an offset of (3, 0, 4) is exactly 5 and counts as
    /// in range.
    /// </summary>
    public bool IsInTakingVehicleRange(Vector3 position) {
      return Vector3.Magnitude(this.Group.Position - position) <= TakingVehicleRange;
    }

    public void OpenCarAnimationSoldier() {
      foreach (Character character in this.Group.Characters) {
      }
    }

    /// <summary>
    /// Requires a current vehicle; its GameObject is destroyed and the reference cleared.
    /// </summary>
    public void DestroyAndReset() {
      UnityEngine.Object.Destroy(Vehicle.gameObject);
      ResetVehicle();
    }
  }
}
