/*
 * Succeeds once the group's lair finder holds a lair, which FindLair may set, and fails while it
 * is null.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo/Lair")]
    public class HasLair : GroupConditional
    {
        public override TaskStatus OnUpdate()
        {
            return Group.LairFinder.Lair != null ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
