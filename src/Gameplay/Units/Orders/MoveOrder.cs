/*
 * Moves a group to a fixed point. StartOrder calls out over the radio, sets up the vehicle and
 * sends the move. After that, Execute sends the move again only if the group's destination has
 * drifted from the target. GetState reports failed or completed only once the destination matches
 * the target.
 */
using Gameplay.Units.Movements.Paths;
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
	public class MoveOrder : Order
	{
		public readonly Vector3 Target;
		public readonly bool DriveOffroad;

		public MoveOrder(Vector3 target, bool offroad = true)
		{
			Target = target;
			DriveOffroad = offroad;
		}

		public override Order StartOrder()
		{
			Group.Radio.SayGo();

			if (Group.VehicleHandler.HaveVehicle())
			{
				if (Group.VehicleHandler.Vehicle.Fuel.IsEmpty)
				{
					Group.Radio.SayNoFuel();
				}

				if (DriveOffroad)
				{
					// Off-road driving is set before MoveTo so that the next vehicle move uses it.
					Group.VehicleHandler.Vehicle.SetNextMoveOffroad();
				}
			}

			Group.Movement.MoveTo(Target);
			Group.VehicleHandler.ResetWaitingVehicle();
			Group.LastVisitedBuilding = null;

			return null;
		}

		public override OrderState GetState()
		{
			// A destination changed by something else keeps the order running, and Execute sends
			// the group back to the target.
			if (Group.Movement.Destination != Target)
			{
				return OrderState.Running;
			}
			
			// A failed path is checked before arrival, so a path to Target that cannot be found
			// ends the order as Failed.
			if (Group.Movement.PathFinder.IsPathFailed(Target))
			{
				return OrderState.Failed;
			}
			
			if (!Group.Movement.HasReachedDestination())
			{
				return OrderState.Running;
			}

			return OrderState.Completed;
		}

		public override void Execute()
		{
			if (Group.Movement.Destination != Target)
			{
				Group.Movement.MoveTo(Target);
			}
		}

		public override void Cancel()
		{
			Group.StopMoving();
			base.Cancel();
		}

		public override Vector3 GetTargetPosition()
		{
			return Target;
		}

		public override Serialization.Data.Orders.OrderSerializedData GetSerializedData()
		{
			return new MoveOrderSerializedData(this);
		}
	}
}
