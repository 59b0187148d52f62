/*
 * Action that runs the group's order handlers every tick. It stays Running while orders remain and
 * succeeds once none are left. OnEnd restarts the current order.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks.OrdersBehavior
{
    [TaskCategory("Selrozo/Orders")]
    [UsedImplicitly]
    public class ExecuteOrders : Action
    {
        public SharedBehaviour GroupBehavior;
        private Group _group;

        public override void OnStart()
        {
            // The group is cached here, so GroupBehavior must already hold a Group when the task
            // starts.
            _group = (Group) GroupBehavior.Value;
        }

        public override TaskStatus OnUpdate()
        {
            _group.OrdersHandlers.Execute();
            if (_group.OrdersHandlers.HasNoOrder() == false)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            _group.OrdersHandlers.RestartCurrentOrder();
        }
    }
}
