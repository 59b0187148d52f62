/*
 * Succeeds when the group reports itself empty and fails otherwise. The group is cast from the
 * shared variable once per start and reused on each tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class IsEmpty : Conditional
    {
        public SharedBehaviour GroupBehavior;
        
        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehavior.Value;
        }

        public override TaskStatus OnUpdate()
        {
            return _group.IsEmpty() ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
