/*
 * Behavior-tree condition that fails when the group's order handlers hold no order and succeeds
 * when they do.
 */
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks.OrdersBehavior
{
    [TaskCategory("Selrozo/Orders")]
    [UsedImplicitly]
    public class HasOrder : GroupConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Group.OrdersHandlers.HasNoOrder())
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
