/*
 * Walks a group into a building, with an exception. A player group that already has a vehicle
 * waiting and is sent to a stockroom gets a TakeVehicleOrder back instead. The order completes
 * once every character is inside, unless a player group has a fight going on inside or is still
 * scavenging. Completion is detected in GetState, which then runs follow-up work: it unloads the
 * waiting vehicle, forgets it, or queues more orders to carry crates to a stockroom.
 */
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
	public class MoveToBuildingOrder : Order
	{
		public Building Building => _building;
		
		private readonly Building _building;
		private readonly bool _endWithoutScavenging;
		
		public MoveToBuildingOrder(Building building, bool endWithoutScavenging = false)
		{
			_building = building;
			_endWithoutScavenging = endWithoutScavenging;
		}

		public override Order StartOrder()
		{
			// The TakeVehicleOrder is returned before any radio call or move is made.
			if (Group.VehicleHandler.HaveVehicleWaiting() && _building.IsStockroom())
			{
				return new TakeVehicleOrder(Group.VehicleHandler.VehicleWaiting);
			}
			
			Group.Radio.SayGo();
			Group.LastVisitedBuilding = null;
			Group.Movement.MoveTo(_building);
			
			if (Group.VehicleHandler.HaveVehicle() && Group.VehicleHandler.Vehicle.Fuel.IsEmpty)
			{
				Group.Radio.SayNoFuel();
			}

			return null;
		}

		public override OrderState GetState()
		{
			if (!Group.CanGoToBuilding(_building))
			{
				return OrderState.Failed;
			}
			
			// Completion needs the group to be in this building and every character to be inside.
			if (Group.IsInsideEnterable(_building) && Group.AreAllCharactersInEnterable())
			{
				// Only player groups are held back by a fight inside or by scavenging that is
				// still going on. Other fractions complete as soon as they are inside.
				if (Group.Fraction == Fraction.Player)
				{
					if (_building.IsFightInside)
					{
						return OrderState.Running;
					}

					if (Group.IsScavenging && !_endWithoutScavenging)
					{
						return OrderState.Running;
					}
				}

				// This runs inside GetState, so the state query itself adds resources and queues
				// new orders.
				OnBuildingEntered();
				
				return OrderState.Completed;
			}

			if (Group.Movement.CurrentPathFailed)
			{
				return OrderState.Failed;
			}

			return OrderState.Running;
		}

		public override void Execute()
		{
			// The move is sent again if the group's enterable target is no longer this building.
			if (Group.Movement.EnterableTarget as Building != _building)
			{
				Group.Movement.MoveTo(_building);
			}
		}

		public override void Cancel()
		{
			base.Cancel();
		}

		public override OrderSerializedData GetSerializedData()
		{
			return new MoveToBuildingOrderSerializedData(this);
		}

		public override Vector3 GetTargetPosition()
		{
			return _building.GetClosestEntrance(Group.Position);
		}

		private void OnBuildingEntered()
		{
			if (Group.VehicleHandler.CheckReturningToVehicleForResources(_building))
			{
				// The waiting vehicle's trunk is emptied into the building's container.
				_building.ResourcesContainer.AddFromContainer(Group.VehicleHandler.VehicleWaiting.Trunk, true);
			}
			else if (Group.VehicleHandler.CheckForgetingAboutLeftVehicle(_building) &&
			         Group.VehicleHandler.VehicleWaiting != null)
			{
				Group.VehicleHandler.ResetWaitingVehicle();
			}

			// With a vehicle waiting, a stockroom as this building and more orders queued, a move
			// back to the vehicle is also queued.
			if (Group.VehicleHandler.HaveVehicleWaiting() && !Group.OrdersHandlers.IsOrderQueueEmpty && _building.IsStockroom())
			{
				Group.OrdersHandlers.AddOrderMoveToVehicle(Group.VehicleHandler.VehicleWaiting);
			}

			// The group has a vehicle waiting, this building is abandoned and scavenged, the group
			// is not holding ground, and both the group's and the vehicle's crate space are full
			// while the stockroom has room. The group then queues a return here if resources are
			// left, then a trip to the nearest stockroom, and no other branch runs.
			if (Group.VehicleHandler.HaveVehicleWaiting() && _building.IsAbandon() && _building.IsScavenged() &&
			    !IsGroupHoldingGround() &&
			    !Group.ResourcesContainer.HasFreeSpaceForCrate &&
			    Group.Characters[0].HasStockroomSpaceForCrate() &&
			    !Group.VehicleHandler.VehicleWaiting.Trunk.HasFreeSpaceForCrate)
			{
				if (_building.ResourcesContainer.HasResources)
				{
					Group.OrdersHandlers.AddOrderMoveToBuilding(_building);
				}
				
				Group.OrdersHandlers.AddOrderMoveToNearestStockroom();
				
				return;
			}

			// The same rule applies for a group with no vehicle waiting, without the check on
			// vehicle space.
			if (!IsGroupHoldingGround() && !Group.VehicleHandler.HaveVehicleWaiting() && _building.IsAbandon() &&
			    _building.IsScavenged() && !Group.ResourcesContainer.HasFreeSpaceForCrate &&
			    Group.Characters[0].HasStockroomSpaceForCrate())
			{
				if (_building.ResourcesContainer.HasResources)
				{
					Group.OrdersHandlers.AddOrderMoveToBuilding(_building);
				}
				
				Group.OrdersHandlers.AddOrderMoveToNearestStockroom();
			}
		}

		/// <summary>
		/// Holding ground counts only when stances are in use and the HoldYourGround stance is
		/// active.
		/// </summary>
		private bool IsGroupHoldingGround()
		{
			return Group.StancesHandler.UseStances &&
			       Group.StancesHandler.IsActive(GroupStanceId.HoldYourGround);
		}
	}
}
