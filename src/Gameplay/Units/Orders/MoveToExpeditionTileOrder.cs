/*
 * Sends a group into an expedition tile. The move is sent once in StartOrder, and Execute and
 * Cancel do nothing. GetState completes the order once every character is inside, unless a player
 * group is still scavenging. At that point it runs follow-up vehicle handling. Failure is judged
 * by the vehicle's path while the group has a vehicle, and by the group's own path otherwise.
 */
using Expedition;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Movements.Paths;
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
	public class MoveToExpeditionTileOrder : Order
	{
		public ExpeditionTilerTile Tile => _tile;
		
		private readonly ExpeditionTilerTile _tile;

		private bool _wasFullWhenEntered;
		private readonly bool _endWithoutScavenging;
		
		public MoveToExpeditionTileOrder(ExpeditionTilerTile tile, bool endWithoutScavenging = false)
		{
			_tile = tile;
			_endWithoutScavenging = endWithoutScavenging;
		}

		public override Order StartOrder()
		{
			Group.Radio.SayGo();
			Group.LastVisitedBuilding = null;
			Group.Movement.MoveTo(_tile);
			// The group counts as full when it has no free crate space at the moment the order
			// starts.
			_wasFullWhenEntered = !Group.ResourcesContainer.HasFreeSpaceForCrate;
			
			if (Group.VehicleHandler.HaveVehicle() && Group.VehicleHandler.Vehicle.Fuel.IsEmpty)
			{
				Group.Radio.SayNoFuel();
			}

			return null;
		}

		public override OrderState GetState()
		{
			// Completion needs the group to be in this tile and every character to be inside.
			if (Group.IsInsideEnterable(_tile) && Group.AreAllCharactersInEnterable())
			{
				if (Group.Fraction == Fraction.Player &&
				    Group.IsScavenging && !_endWithoutScavenging)
				{
					return OrderState.Running;
				}

				OnBuildingEntered();
				
				return OrderState.Completed;
			}

			// The path checked depends on whether the group has a vehicle: the vehicle's path if
			// it does, the group's own path if not.
			if ((Group.VehicleHandler.HaveVehicle() &&
			     Group.VehicleHandler.Vehicle.Movement.PathFailed) ||
				(!Group.VehicleHandler.HaveVehicle() && Group.Movement.CurrentPathFailed))
			{
				return OrderState.Failed;
			}

			return OrderState.Running;
		}

		public override void Execute()
		{

		}

		public override void Cancel()
		{

		}

		public override OrderSerializedData GetSerializedData()
		{
			return new MoveToExpeditionTileOrderSerializedData(this);
		}

		public override Vector3 GetTargetPosition()
		{
			return _tile.GetClosestEntrance(Group.Position);
		}
		
		private void OnBuildingEntered()
		{
			// When the group is returning to its vehicle for resources, a move to the vehicle is
			// queued. The tile's container is not filled from the trunk.
			if (Group.VehicleHandler.CheckReturningToVehicleForResources(_tile))
			{
				Group.OrdersHandlers.AddOrderMoveToVehicle(Group.VehicleHandler.VehicleWaiting);
			}
			else if (Group.VehicleHandler.CheckForgetingAboutLeftVehicle(_tile) &&
			         Group.VehicleHandler.VehicleWaiting != null)
			{
				Group.VehicleHandler.ResetWaitingVehicle();
			}

			// With a vehicle waiting, a stockroom as this tile and more orders queued, a move back
			// to the vehicle is queued.
			if (Group.VehicleHandler.HaveVehicleWaiting() && !Group.OrdersHandlers.IsOrderQueueEmpty && _tile.IsStockroom())
			{
				Group.OrdersHandlers.AddOrderMoveToVehicle(Group.VehicleHandler.VehicleWaiting);
			}
		}
	}
}
