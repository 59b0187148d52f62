/*
 * Action that moves the group to a shared target point and runs until it arrives. It fails if the
 * group is empty or its current path fails. Setting FailWhenCantGo to false turns on partial path
 * calculation while the task runs, and OnEnd turns it off again.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class MoveTo : Action
    {
        public SharedBehaviour GroupBehaviour;
        public SharedVector3 Target;
        public bool FailWhenCantGo = true;

        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;
            _group.Movement.CalculatePartialPaths = !FailWhenCantGo;
        }
        
        public override TaskStatus OnUpdate()
        {
            if (_group.IsEmpty())
                return TaskStatus.Failure;

            // Reissued each tick, so a changed Target value is followed.
            _group.Movement.MoveTo(Target.Value);

            if (_group.Movement.CurrentPathFailed)
                return TaskStatus.Failure;

            return !_group.Movement.HasReachedDestination() ? TaskStatus.Running : TaskStatus.Success;
        }

        public override void OnEnd()
        {
            _group.Movement.CalculatePartialPaths = false;
        }
    }
}
