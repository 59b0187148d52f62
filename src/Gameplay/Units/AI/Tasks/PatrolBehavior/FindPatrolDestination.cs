/*
 * Action that picks a random patrol point around an origin and stores it in the shared
 * PatrolDestination. GetOrigin chooses the origin. The offset is a random point inside the unit
 * circle, laid on the XZ plane and scaled by a random factor between 5 and PatrolRange.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using MapOperator.Runtime.Utils.Extensions;
using Pathfinding;
using UnityEngine;
using Utilities;

namespace Gameplay.Units.AI.Tasks.PatrolBehavior
{
    [TaskCategory("Selrozo/Patrol")]
    public class FindPatrolDestination : Action
    {
        public SharedBehaviour GroupBehaviour;
        public SharedVector3 PatrolDestination;
        private Group _group;

        public override TaskStatus OnUpdate()
        {
            _group = (Group) GroupBehaviour.Value;

            if (Find() == false)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }

        /// <summary>
        /// In A* Pathfinding tags is a bitmask, so a value of 1 admits only nodes tagged 0.
        /// </summary>
        private readonly NNConstraint _nnConstraint = new()
        {
            constrainTags = true,
            tags = 1,
            constrainWalkability = true,
            constrainDistance = false
        };

        /// <summary>
        /// Inside the map bounds, the point snaps to a random spot on the nearest walkable node
        /// that passes the constraint. Otherwise the raw point is kept. Both paths return true.
        /// </summary>
        private bool Find()
        {
            Vector3 position = Random.insideUnitCircle
                .ToVector3XZ() * Random.Range(5, _group.PatrolRange);
            position += GetOrigin();

            if (MapEssentials.Map.RawBound.Contains(position.ToVector2XZ()))
            {
                GraphNode node = PathfindingUtils.GetNearest(position, _nnConstraint).node;
                if (node != null)
                {
                    PatrolDestination.Value = node.RandomPointOnSurface();
                    return true;
                }
            }

            PatrolDestination.Value = position;
            return true;
        }

        /// <summary>
        /// The origin is chosen in this order: a non-zero PatrolOrigin; then the lair's first
        /// entrance, if it lies closer than PatrolRange; then the group's own position.
        /// </summary>
        private Vector3 GetOrigin()
        {
            if (_group.PatrolOrigin.sqrMagnitude > 0)
            {
                return _group.PatrolOrigin;
            }

            if (_group.LairFinder == null)
            {
                return _group.Position;
            }

            if (_group.LairFinder.Lair != null)
            {
                if ((_group.LairFinder.Lair.GetEntrances()[0] - _group.Position).magnitude < _group.PatrolRange)
                {
                    return _group.LairFinder.Lair.GetEntrances()[0];
                }
            }

            return _group.Position;
        }
    }
}
