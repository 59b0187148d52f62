/*
 * Conditional task that succeeds while the group's state machine is in the state chosen in
 * StateType and fails otherwise. The group is cast from the shared variable once per task start.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Core.States;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class GroupInState : Conditional
    {
        public SharedBehaviour GroupBehaviour;
        public StateType StateType;
        
        private Group _group;

        public override void OnStart()
        {
            _group = (Group)GroupBehaviour.Value;
        }
        public override TaskStatus OnUpdate()
        {
            return _group.StateMachine.InState(StateType) ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
