/*
 * Condition that succeeds only while the group is heading to a non-zero destination equal to
 * PatrolDestination. The group must not have reached it yet, and its current path must not have
 * failed. Any other case fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Gameplay.Units.AI.Tasks.PatrolBehavior
{
    [TaskCategory("Selrozo/Patrol")]
    public class HavePatrolDestination : Conditional
    {
        public SharedBehaviour GroupBehaviour;
        public SharedVector3 PatrolDestination;
        private Group _group;

        public override TaskStatus OnUpdate()
        {
            _group = (Group) GroupBehaviour.Value;

            if (_group.Movement.Destination != Vector3.zero &&
                _group.Movement.Destination == PatrolDestination.Value &&
                _group.Movement.HasReachedDestination() == false)
            {
                if (_group.Movement.CurrentPathFailed == false)
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Failure;
            }

            return TaskStatus.Failure;
        }
    }
}
