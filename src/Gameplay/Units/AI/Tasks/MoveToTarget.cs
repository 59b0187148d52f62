/*
 * Behavior tree task that walks a group to its current target and clears the target on arrival.
 * The target can be a VectorTarget point or a Structure. OnStart issues the move, and OnUpdate
 * issues it again after a path failure. GetPriority returns 1 for a point target or a dead
 * structure and 0 for anything else, including no target.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Rebuilding;
using Gameplay.Units.Enemy.TargetAppetite;
using Gameplay.Units.Targets;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class MoveToTarget : Action
    {
        public SharedBehaviour GroupBehaviour;
        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;
            RefreshMovement();
        }
        
        private void RefreshMovement()
        {
            var target = _group.TargetHandler.Target;

            // Other target types issue no move, so OnUpdate works from whatever the group's
            // movement was already doing.
            if (target is VectorTarget vectorTarget)
            {
                _group.MoveTo(vectorTarget.Target);
                return;
            }

            if (target is Structure structure)
            {
                // A structure that IsNull reports as gone is approached by its stored Position;
                // otherwise the group heads for its Enterable.
                if (structure.IsNull() == false)
                {
                    _group.Movement.MoveTo(structure.Enterable);
                }
                else
                {
                    _group.MoveTo(structure.Position);
                }
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (_group.Movement.CurrentPathFailed)
            {
                RefreshMovement();
                return TaskStatus.Running;
            }
        
            if (_group.Movement.HasReachedDestination() == true)
            {
                // Clearing the target here means a following GetPriority call returns 0.
                _group.TargetHandler.SetTarget(null, true, true);
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        public override float GetPriority()
        {
            // GetPriority reads the group itself instead of relying on OnStart having run.
            _group = (Group) GroupBehaviour.Value;
            var target = _group.TargetHandler.Target;

            if (target == null)
                return 0;

            return target switch
            {
                VectorTarget => 1,
                Structure structure when structure.IsDead() => 1,
                _ => 0
            };
        }
    }
}
