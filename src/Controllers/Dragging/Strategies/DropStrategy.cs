/*
 * Base for drag-and-drop moves of a group: a subclass builds the move order, StartOrder subscribes
 * to its outcome and makes it the group's only queued order. Completion and failure each unhook
 * both events; overrides that skip the base call leave them attached.
 */
using Gameplay.Units;
using Gameplay.Units.Orders;
using UnityEngine;

namespace Controllers.Dragging.Strategies
{
    public abstract class DropStrategy
    {
        protected Group Group;
        private Order _moveOrder;

        protected abstract Order CreateMoveOrder();

        /// <summary>
        /// Does nothing until a subclass sets Group; clearing before AddFirstOrder drops any
        /// earlier queued orders.
        /// </summary>
        public void StartOrder()
        {
            if (Group == null)
                return;
            
            _moveOrder = CreateMoveOrder();
            _moveOrder.OnCompleted += HandleDrop;
            _moveOrder.OnFailed += HandleFailed;
            Group.OrdersHandlers.ClearOrders();
            Group.OrdersHandlers.AddFirstOrder(_moveOrder);
        }

        protected virtual void HandleDrop(Order order)
        {
            _moveOrder.OnCompleted -= HandleDrop;
            _moveOrder.OnFailed -= HandleFailed;
        }

        protected virtual void HandleFailed(Order order)
        {
            _moveOrder.OnCompleted -= HandleDrop;
            _moveOrder.OnFailed -= HandleFailed;
        }
    }
}
