/*
 * Behavior-tree condition that succeeds when the group's HealInBuildings flag is true and fails
 * otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;
using Zenject;

namespace Gameplay.Units.AI.Tasks.HealBehavior
{
    [TaskCategory("Selrozo/Army")]
    public class CanHeal : GroupConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Group.HealInBuildings == false)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
