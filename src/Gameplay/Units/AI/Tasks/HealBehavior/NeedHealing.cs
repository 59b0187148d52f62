/*
 * Behavior-tree condition that succeeds when the group reports NeedHealing and fails otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks.HealBehavior
{
    [TaskCategory("Selrozo/Army")]
    public class NeedHealing : GroupConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Group.NeedHealing == false)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
