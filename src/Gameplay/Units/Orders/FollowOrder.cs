/*
 * Keeps a group moving toward another group's transform, or into the enterable that group is in.
 * It fails if the group is told to follow itself or the followed group is destroyed. It completes
 * only when it was built with a near distance and the groups are close.
 */
using Serialization.Data.Orders;
using UnityEngine;

namespace Gameplay.Units.Orders
{
	public class FollowOrder : Order
	{
		private readonly Transform _transformToFollow;

		public readonly Group GroupToFollow;

		/// <summary>
		/// Only the constructor with nearDistance sets this flag. Without it the order never
		/// completes and can only fail.
		/// </summary>
		private readonly bool _endOnNear;
		private readonly float _nearDistance;

		private Movements.Movement _currentMovement;

		public FollowOrder(Group groupToFollow)
		{
			GroupToFollow = groupToFollow;
			_transformToFollow = groupToFollow.transform;
		}

		public FollowOrder(Group groupToFollow, float nearDistance)
		{
			GroupToFollow = groupToFollow;
			_transformToFollow = groupToFollow.transform;
			_nearDistance = nearDistance;
			_endOnNear = true;
		}
		
		public override OrderState GetState()
		{
			// A group told to follow itself fails at once.
			if (Group == GroupToFollow)
			{
				return OrderState.Failed;
			}

			// Unity null also covers a destroyed followed group.
			if (_transformToFollow == null)
			{
				return OrderState.Failed;
			}

			if (_endOnNear && IsNear())
			{
				return OrderState.Completed;
			}

			return OrderState.Running;
		}

		private bool IsNear()
		{
			if (GroupToFollow.IsInsideEnterable())
			{
				// When the followed group is inside an enterable, "near" means being in the same
				// enterable, whatever the distance.
				return Group.Enterable == GroupToFollow.Enterable;
			}
			
			// Straight-line distance, so with a near distance of 5 a gap of 5.0 counts as near.
			return Vector3.Distance(Group.transform.position, _transformToFollow.transform.position) <= _nearDistance;
		}

		public override Order StartOrder()
		{
			return null;
		}

		public override void Execute()
		{
			if (_transformToFollow == null)
			{
				return;
			}
			
			if (GroupToFollow != null && GroupToFollow.IsInsideEnterable())
			{
				// The enterable move is sent only while the group has no enterable target, so it
				// is not sent again every tick.
				if (Group.Movement.EnterableTarget == null)
				{
					Group.Movement.MoveTo(GroupToFollow.Enterable);
				}
				
				return;
			}
			
			Group.Movement.MoveTo(_transformToFollow.position);
		}

		public override void Cancel()
		{
			Group.Movement.StopMoving();
			base.Cancel();
		}

		/// <summary>
		/// With the followed group gone, the group's own position is returned.
		/// </summary>
		public override Vector3 GetTargetPosition()
		{
			if (_transformToFollow == null)
			{
				return Group.Position;
			}

			return _transformToFollow.position;
		}

		public override Serialization.Data.Orders.OrderSerializedData GetSerializedData()
		{
			return new FollowOrderSerializedData(this);
		}
	}
}
