/*
 * Two fleeing tasks. HaveRunAwayDirection succeeds only when the group has no target and a
 * non-zero run-away direction. RunAway picks a point about 20 units along that direction and moves
 * there, picking a fresh point each time it arrives. It succeeds once the direction is cleared to
 * zero.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;
using UnityEngine;
using Utilities;

namespace Gameplay.Units.AI.Tasks.RunAwayBehavior
{
    [TaskCategory("Selrozo/RunAway")]
    public class HaveRunAwayDirection : Conditional
    {
        public SharedBehaviour GroupBehavior;
        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehavior.Value;
        }

        public override TaskStatus OnUpdate()
        {
            if (_group.TargetHandler.HasTarget())
            {
                return TaskStatus.Failure;
            }

            if (_group.TargetHandler.RunAwayDirection == Vector3.zero)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }

    [TaskCategory("Selrozo/RunAway")]
    public class RunAway : Action
    {
        public SharedBehaviour GroupBehavior;
        private Group _group;
        private Vector3 _runPoint;

        /// <summary>
        /// -3 is a tag bitmask with every bit set except bit 1, so nodes tagged 1 are excluded.
        /// </summary>
        private readonly NNConstraint _constraint = new()
        {
            constrainTags = true,
            tags = -3,
            constrainWalkability = true,
            constrainDistance = false
        };

        public override void OnStart()
        {
            _group = (Group) GroupBehavior.Value;
            // Partial paths are turned on only while fleeing; OnEnd turns them back off.
            _group.Movement.CalculatePartialPaths = true;
            FindPoint();
        }

        public override TaskStatus OnUpdate()
        {
            if (_group.TargetHandler.RunAwayDirection == Vector3.zero)
            {
                return TaskStatus.Success;
            }

            // MoveTo is issued again only when the current destination is more than 10 units from
            // the run point, not on every tick.
            if ((_group.Movement.Destination - _runPoint).magnitude > 10)
            {
                _group.Movement.MoveTo(_runPoint);
            }

            if (_group.Movement.HasReachedDestination())
            {
                FindPoint();
            }

            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            _group.Movement.CalculatePartialPaths = false;
            // Zeroed so that the next start always begins from a newly found point.
            _runPoint = Vector3.zero;
        }

        private void FindPoint()
        {
            // The search starts 20 units from the group along the normalized direction. The
            // nearest node that passes the constraint supplies a random point on its surface.
            _runPoint = PathfindingUtils
                .GetNearest(_group.Position + _group.TargetHandler.RunAwayDirection.normalized * 20, _constraint).node
                .RandomPointOnSurface();
        }
    }
}
