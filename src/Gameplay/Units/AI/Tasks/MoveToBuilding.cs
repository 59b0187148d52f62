/*
 * Action that sends the group to the building in a shared variable by running a
 * MoveToBuildingOrder and turning the order's state into a task status. If the shared building
 * changes between ticks, the old order is cancelled and disposed and a new one is started. Partial
 * paths follow FailWhenCantGo as in MoveTo. OnEnd cancels and disposes whichever order is current.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Buildings;
using Gameplay.Units.Orders;
using JetBrains.Annotations;
using Utilities;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class MoveToBuilding : Action
    {
        public SharedBehaviour GroupBehavior;
        public SharedBehaviour BuildingBehaviour;
        public bool FailWhenCantGo = true;

        private Group _group;
        private Building _building;
        private MoveToBuildingOrder _order;

        public override void OnStart()
        {
            _group = (Group)GroupBehavior.Value;
            _group.Movement.CalculatePartialPaths = !FailWhenCantGo;
            _building = (Building)BuildingBehaviour.Value;
            _order = new MoveToBuildingOrder(_building, false) { Group = _group };
            _order.StartOrder();
        }

        public override TaskStatus OnUpdate()
        {
            _building = (Building)BuildingBehaviour.Value;
            if (_building != _order.Building)
            {
                _order.Cancel();
                _order.Dispose();
                _order = new MoveToBuildingOrder(_building, false) { Group = _group };
                _order.StartOrder();
            }
            // Checked every tick, so a building the group may no longer go to ends the task with
            // Failure before the order runs.
            if (!_group.CanGoToBuilding(_order.Building))
            {
                return TaskStatus.Failure;
            }

            _order.Execute();

            return _order.GetState().AsTaskStatus();
        }

        public override void OnEnd()
        {
            _group.Movement.CalculatePartialPaths = false;
            _order.Cancel();
            _order.Dispose();
        }
    }
}
