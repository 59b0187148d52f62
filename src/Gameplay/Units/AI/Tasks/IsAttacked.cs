/*
 * Succeeds while the group reports being attacked; the group is set by GroupConditional.OnStart.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class IsAttacked : GroupConditional
    {
        public override TaskStatus OnUpdate()
        {
            return Group.IsAttacked() ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
