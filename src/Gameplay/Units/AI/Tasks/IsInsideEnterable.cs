/*
 * Succeeds while the group is inside an enterable object. Unlike most tasks here, it casts the
 * group from the shared variable on every tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class IsInsideEnterable : Conditional
    {
        public SharedBehaviour GroupBehaviour;
        private Group _group;

        public override TaskStatus OnUpdate()
        {
            _group = (Group) GroupBehaviour.Value;

            return _group.IsInsideEnterable() ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
