/*
 * Keeps one group's current order plus a linked list of waiting orders, and advances them once per
 * ExecuteOrder call. Orders are added at the back or pushed at the front, promoted into the
 * current slot by UpdateCurrentOrder, and started on the next step. They are then polled until
 * they leave the Running state, when their end actions fire and they are cancelled and disposed.
 * While the group is selected, each change redraws the path through the current and waiting target
 * positions. Block stops stepping and adding, but not clearing or ending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serialization.Data.Orders;
using Gameplay.Units.Movements.Paths;
using Serialization;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Orders
{
    [Serializable]
    public class OrdersQueue
    {
        private Order _currentOrder;
        private Order _previousOrder;
        private Group _controlledGroup;
        private PathDrawer _pathDrawer;
        private LinkedList<Order> _orders = new LinkedList<Order>();
        private int _maxOrdersInQueue;
        private bool _isBlocked;

        private readonly List<OrderLine> _result = new List<OrderLine>();
        /// <summary>
        /// Set when an order becomes current or is restarted; the next ExecuteOrder calls
        /// StartOrder before anything else.
        /// </summary>
        private bool _orderNotStarted;

        public Order CurrentOrder => _currentOrder;
        public Order PreviousOrder => _previousOrder;
        public event Action OnTriedToAddOrGiveOrder;

        private bool HasOrder => _currentOrder != null;
        public IReadOnlyCollection<Order> Orders => _orders;

        public OrdersQueue(Group controlledGroup, PathDrawer pathDrawer, int maxOrdersInQueue)
        {
            _controlledGroup = controlledGroup;
            _pathDrawer = pathDrawer;
            _maxOrdersInQueue = maxOrdersInQueue;
        }

        public void ExecuteOrder()
        {
            if (_isBlocked)
                return;
            
            if (!HasOrder && _orders.Count <= 0)
                return;

            UpdatePath();
            UpdateCurrentOrder();

            // Worked case: current M, queue [B]; M.StartOrder returns X, so X becomes current with
            // queue [B], then M goes back in front as [M, B]. The flag stays set, so the next call
            // starts X, and M is started again once X ends.
            if (_orderNotStarted)
            {
                Order anotherOrder = _currentOrder.StartOrder();
                
                if (anotherOrder != null)
                {
                    Order previousMainOrder = _currentOrder;
                    _currentOrder = null;
                    AddFirstOrder(anotherOrder);
                    UpdateCurrentOrder();
                    AddFirstOrder(previousMainOrder);
                    return;
                }

                _orderNotStarted = false;
            }

            // A finished order is only cleared here; the next waiting order is promoted on the
            // following call.
            OrderState state = _currentOrder.GetState();

            if (state != OrderState.Running)
            {
                _currentOrder.InvokedOnEndActions(state);
                EndCurrentOrder();

                return;
            }

            _currentOrder.Execute();
        }

        public void GiveOrder(Order order, bool clearOrders)
        {
            OnTriedToAddOrGiveOrder?.Invoke();
            
            if (_isBlocked)
                return;
            
            // Clearing ends the current order and disposes the waiting ones; without clearing, the
            // limit counts waiting orders only, and an order beyond it is dropped silently.
            if (clearOrders)
            {
                ClearOrders();
            }
            else if (_orders.Count >= _maxOrdersInQueue)
            {
                return;
            }

            order.Group = _controlledGroup;

            _orders.AddLast(order);
            // Only orders given here leave the queue automatically when their target goes
            // obsolete; orders pushed through AddFirstOrder get no such hook.
            order.OnTargetObsolete += RemoveFromQueue;
            if (_currentOrder != null && _controlledGroup.SelectionHandler.Selected)
                _pathDrawer.UpdateNextPaths(GetQueuePath());

            UpdatePath();
            UpdateCurrentOrder();
        }

        private void UpdateCurrentOrder()
        {
            // Callers reach the promotion only with a waiting order present, since First is read
            // without a null check.
            if (HasOrder)
                return;

            _currentOrder = _orders.First.Value;
            _orders.RemoveFirst();
            _orderNotStarted = true;
        }

        private void UpdatePath()
        {
            if (_controlledGroup.SelectionHandler.Selected)
                _pathDrawer.UpdateNextPaths(GetQueuePath());
        }

        public void ClearOrders()
        {
            if (_currentOrder != null)
                EndCurrentOrder();

            // Waiting orders are disposed without Cancel; only the current one goes through
            // EndCurrentOrder.
            foreach (var order in _orders)
            {
                order.Dispose();
            }

            _orders.Clear();
        }

        public void AddFirstOrder(Order order)
        {
            OnTriedToAddOrGiveOrder?.Invoke();
            
            if (_isBlocked)
                return;
            
            order.Group = _controlledGroup;
            
            _orders.AddFirst(order);

            if (_controlledGroup.SelectionHandler.Selected)
                _pathDrawer.UpdateNextPaths(GetQueuePath());
        }

        public int GetQueueLength() => _orders.Count;

        /// <summary>
        /// Runs Cancel before disposing the order, so the order's own clean-up runs; an order that
        /// completed or failed has already dropped its cancel handler.
        /// </summary>
        public void EndCurrentOrder()
        {
            if (_currentOrder == null)
                return;

            _currentOrder.Cancel();
            _currentOrder.Dispose();
            // _previousOrder keeps the order after it has been disposed.
            _previousOrder = _currentOrder;
            _currentOrder = null;
        }

        /// <summary>
        /// Returns the shared _result list, which the next call overwrites; attack orders get an
        /// Attack line and all others get Normal.
        /// </summary>
        private List<OrderLine> GetQueuePath()
        {
            if (_result.Count > 0)
            {
                _result.Clear();
            }

            if (_currentOrder != null)
            {
                _result.Add(new OrderLine(_currentOrder.GetTargetPosition(),
                    _currentOrder is AttackGroupOrder ? LineType.Attack : LineType.Normal));
            }

            foreach (Order order in _orders)
            {
                _result.Add(new OrderLine(order.GetTargetPosition(),
                    order is AttackGroupOrder ? LineType.Attack : LineType.Normal));
            }

            return _result;
        }

        private void RemoveFromQueue(Order obsoleteOrder)
        {
            obsoleteOrder.OnTargetObsolete -= RemoveFromQueue;
            // Remove does nothing for the current order, since that order is no longer in the
            // list.
            _orders.Remove(obsoleteOrder);

            if (obsoleteOrder == _currentOrder)
            {
                EndCurrentOrder();
                return;
            }

            obsoleteOrder.Dispose();
        }

        public void Block()
        {
            _isBlocked = true;
        }
        public void Unblock()
        {
            _isBlocked = false;
        }

        public void RestartCurrentOrder()
        {
            if (!HasOrder)
                return;

            // Cancels without disposing and marks the order unstarted, so the next ExecuteOrder
            // calls its StartOrder again.
            _currentOrder.Cancel();
            _orderNotStarted = true;
        }
    }

    public struct OrderLine
    {
        public Vector3 targetPosition;
        public LineType lineType;

        public OrderLine(Vector3 position, LineType type)
        {
            targetPosition = position;
            lineType = type;
        }
    }
}
