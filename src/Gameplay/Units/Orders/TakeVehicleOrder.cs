/*
 * Sends a group to a vehicle and completes once the group owns it, or fails if another group takes
 * it. Destroying the vehicle, or handing it to another owner, raises the target-obsolete event,
 * which OrdersQueue uses to drop the order. The vehicle subscriptions made in the constructor are
 * removed on that path or in Cancel.
 */
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Vehicles;
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
    public class TakeVehicleOrder : Order
    {
        public readonly Vehicle Vehicle;

        public TakeVehicleOrder(Vehicle vehicle)
        {
            Vehicle = vehicle;
            Vehicle.OnDestroyed += HandleVehicleDestruction;
            Vehicle.OnOwnerChanged += HandleOwnerChanged;
        }

        public override Order StartOrder()
        {
            Group.Radio.SayGo();
            Group.Movement.MoveTo(Vehicle, !Group.VehicleHandler.HaveVehicle());
            Group.VehicleHandler.ResetWaitingVehicle();
            return null;
        }

        public override OrderState GetState()
        {
            if (Vehicle.Owner != null && Vehicle.Owner != Group)
                return OrderState.Failed;
            // Reads as: owner is this Group, or (the group holds some other vehicle and that
            // vehicle has reached its destination). On completion each character adds its resource
            // to the vehicle, which under OrdersQueue happens once, since the order is ended right
            // after.
            if (Vehicle.Owner == Group || Group.VehicleHandler.HaveVehicle()
                                       && Group.VehicleHandler.Vehicle != Vehicle
                                       && Group.VehicleHandler.Vehicle.Movement.HasReachedDestination())
            {
                foreach (Character character in Group.Characters)
                {
                    character.VehicleModule.AddResourceToVehicle();
                }
                return OrderState.Completed;
            }

            return OrderState.Running;
        }

        public override void Execute()
        {
            if (Group.VehicleHandler.ReachedVehicle())
            {
                foreach (Character character in Group.Characters)
                {
                    character.VehicleModule.TakeVehicle();
                }
            }

            // Cancel here stops movement if no vehicle is held and unhooks the vehicle events, but
            // the order stays current and GetState is still polled.
            if (Vehicle.RepairWork != null)
                Cancel();
        }

        public override void Cancel()
        {
            // Movement and the progress bar are left alone once a vehicle is held; Cancel also
            // runs at a normal end through EndCurrentOrder.
            if (Group.VehicleHandler.HaveVehicle() == false)
            {
                Group.Pointer.HideProgressBar();
                Group.StopMoving();
            }
                
            base.Cancel();
            Vehicle.OnDestroyed -= HandleVehicleDestruction;
            Vehicle.OnOwnerChanged -= HandleOwnerChanged;
        }

        public override OrderSerializedData GetSerializedData()
        {
            return new TakeVehicleOrderSerializedData(this);
        }

        public override Vector3 GetTargetPosition()
        {
            return Vehicle.GetPosition();
        }
        private void HandleOwnerChanged(Group newOwner)
        {
            if (newOwner != Group)
            {
                InvokeOnTargetObsolete();
                Vehicle.OnDestroyed -= HandleVehicleDestruction;
                Vehicle.OnOwnerChanged -= HandleOwnerChanged;
            }
        }
        private void HandleVehicleDestruction(GameObject gameObject)
        {
            InvokeOnTargetObsolete();
            Vehicle.OnDestroyed -= HandleVehicleDestruction;
            Vehicle.OnOwnerChanged -= HandleOwnerChanged;
        }
    }
}
