/*
 * Sends a group to a clickable object's position and tells the group it has arrived once its
 * movement reaches the destination. Movement is sent once in StartOrder, and Execute does nothing.
 * The object's destroyed event marks the order's target as obsolete.
 */
using Gameplay.Units.Movements.Paths;
using GameInput;
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
	public class MoveToClickableOrder : Order
	{
		public readonly ClickableMonoBehaviour ClickableToVisit;

		public MoveToClickableOrder(ClickableMonoBehaviour clickableToVisit)
		{
			ClickableToVisit = clickableToVisit;
			// Subscribed here and removed only in HandleTargetDestruction.
			ClickableToVisit.ClickableDestroyed += HandleTargetDestruction;
		}
		
		public override Order StartOrder()
		{
			Group.Radio.SayGo();
			Group.Movement.MoveTo(ClickableToVisit.transform.position);
			Group.LastVisitedBuilding = null;
			Group.PathDrawer.SetLineType(LineType.Work);
			
			if (Group.VehicleHandler.HaveVehicle() && Group.VehicleHandler.Vehicle.Fuel.IsEmpty)
			{
				Group.Radio.SayNoFuel();
			}
			
			return null;
		}

		public override OrderState GetState()
		{
			if (!Group.Movement.HasReachedDestination())
			{
				return OrderState.Running;
			}
			
			// This runs from GetState, so the arrival callback fires when the state is checked.
			Group.GroupArrivedToClickable(ClickableToVisit);
			
			return OrderState.Completed;
		}

		public override void Execute()
		{
			
		}

		public override void Cancel()
		{
			Group.PathDrawer.SetLineType(LineType.Normal);
			Group.StopMoving();
			base.Cancel();
		}

		public override OrderSerializedData GetSerializedData()
		{
			return new MoveToClickableOrderSerializedData(this);
		}

		public override Vector3 GetTargetPosition()
		{
			return ClickableToVisit.transform.position;
		}
		
		private void HandleTargetDestruction()
		{
			InvokeOnTargetObsolete();
			// The handler removes itself after the target is destroyed.
			ClickableToVisit.ClickableDestroyed -= HandleTargetDestruction;
		}
	}
}
