/*
 * Base class for orders that send the group to the main headquarters and then perform an action
 * there. Execute waits until the occupied building is an HQ and every character is inside, then
 * calls MakeAfterMoveAction. The order stays running until IsAfterMoveActionMade is set.
 */
using Controllers;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using UnityEngine;

namespace Gameplay.Units.Orders
{
	public abstract class MoveToHqOrder : Order
	{
		/// <summary>
		/// Set by MakeAfterMoveAction, or by a derived constructor when the order is restored.
		/// </summary>
		public bool IsAfterMoveActionMade { get; protected set; }
		
		public override Order StartOrder()
		{
			Group.Movement.MoveTo(BuildingsController.MainHeadquarter);
			return null;
		}

		public override OrderState GetState()
		{
			if (!IsAfterMoveActionMade)
			{
				return OrderState.Running;
			}

			return OrderState.Completed;
		}

		public override void Execute()
		{
			var occupiedBuilding = Group.GetOccupiedBuilding();

			// Any building that is not an HQ, or no building at all, keeps the order waiting.
			if (occupiedBuilding == null || !occupiedBuilding.IsHq)
			{
				return;
			}
			
			if (!Group.AreAllCharactersInEnterable())
			{
				return;
			}

			MakeAfterMoveAction();
		}
		
		/// <summary>
		/// Overrides should call base so the flag gets set and the order can complete.
		/// </summary>
		protected virtual void MakeAfterMoveAction()
		{
			IsAfterMoveActionMade = true;
		}

		public override void Cancel()
		{
			Group.StopMoving();
			base.Cancel();
		}

		public override Vector3 GetTargetPosition()
		{
			return BuildingsController.MainHeadquarter.CenterPosition;
		}
	}
}
