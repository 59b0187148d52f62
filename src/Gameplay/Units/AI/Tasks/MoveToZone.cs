/*
 * Action that runs a MoveToZoneOrder built with 10f and true, executes it each tick and maps its
 * state to a task status. With Endless set, the task reports Running whatever the order's state,
 * so only a parent node ends it. OnEnd cancels and disposes the order.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.Orders;
using JetBrains.Annotations;
using Utilities;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class MoveToZone : Action
    {
        public SharedBehaviour GroupBehavior;
        public bool Endless;
        
        private Group _group;
        private MoveToZoneOrder _order;

        public override void OnStart()
        {
            _group = (Group)GroupBehavior.Value;
            _order = new MoveToZoneOrder(10f, true) { Group = _group };
            _order.StartOrder();
        }

        public override TaskStatus OnUpdate()
        {
            _order.Execute();

            if(Endless)
                return TaskStatus.Running;
            
            return _order.GetState().AsTaskStatus();
        }

        public override void OnEnd()
        {
            _order.Cancel();
            _order.Dispose();
        }
    }
}
