/*
 * Action that walks the group into the lair chosen by its lair finder and succeeds once the group
 * is inside. If the path fails, or is longer than the draft's MaxPathLengthToLair, the lair is
 * added to the finder's InvalidLairs and the task fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Gameplay.Core.EnterableSystem;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo/Lair")]
    public class MoveToLair : Action
    {
        public SharedBehaviour GroupBehaviour;

        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;
            // Movement starts only when the group is not already inside, so a group already in its
            // lair is not given a path.
            if (!_group.IsInsideEnterable(_group.LairFinder.Lair))
            {
                _group.Movement.MoveTo(_group.LairFinder.Lair);
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (_group.IsInsideEnterable(_group.LairFinder.Lair))
            {
                return TaskStatus.Success;
            }

            _group.Movement.MoveTo(_group.LairFinder.Lair);
            if (_group.Movement.CurrentPathFailed || _group.Movement.PathFinder.CurrentPathLength > _group.Draft.MaxPathLengthToLair)
            {
                _group.LairFinder.InvalidLairs.Add(_group.LairFinder.Lair);
                return TaskStatus.Failure;
            }

            return TaskStatus.Running;
        }
    }
}
