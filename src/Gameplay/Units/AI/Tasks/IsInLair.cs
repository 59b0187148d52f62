/*
 * Behavior tree task that walks the group to its lair once the lair finder says it is time to
 * hide. It succeeds when the group is inside the lair. It fails when it is not time to hide and
 * stays Running while no lair is chosen or the group is still walking. A failed path adds the lair
 * to InvalidLairs.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy.TargetAppetite;
using UnityEngine;


namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class IsInLair : Action
    {
        public SharedBehaviour GroupBehaviour;
        private Group _group;

        public override TaskStatus OnUpdate()
        {
            // The group is read from the shared variable on every update, not cached at start.
            _group = (Group) GroupBehaviour.Value;

            if (_group.LairFinder.TimeToHide() == false)
                return TaskStatus.Failure;

            if (_group.LairFinder.Lair == null)
                return TaskStatus.Running;

            if (_group.IsInsideEnterable(_group.LairFinder.Lair))
            {
                return TaskStatus.Success;
            }

            if (_group.Movement.CurrentPathFailed)
            {
                _group.LairFinder.InvalidLairs.Add(_group.LairFinder.Lair);
                return TaskStatus.Running;
            }

            // The move order is issued again on every update while the group is on the way.
            _group.Movement.MoveTo(_group.LairFinder.Lair);
            return TaskStatus.Running;
        }
    }
}
