/*
 * Condition that succeeds only when the group has an order, its current order is non-null, and
 * that order is flagged PriorityOverTargetSelector. The first check that does not hold makes it
 * fail.
 */
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks.OrdersBehavior
{
    [TaskCategory("Selrozo/Orders")]
    [UsedImplicitly]
    public class OrderHasPriority : GroupConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (Group.OrdersHandlers.HasNoOrder())
            {
                return TaskStatus.Failure;
            }

            if (Group.OrdersHandlers.CurrentOrder == null)
            {
                return TaskStatus.Failure;
            }

            if (Group.OrdersHandlers.CurrentOrder.PriorityOverTargetSelector == false)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
