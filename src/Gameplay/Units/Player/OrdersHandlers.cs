/*
 * Wraps one group's OrdersQueue for the rest of the game. Awake builds the queue from the group,
 * the path drawer and the size limit set in the inspector. The queue's add-or-give event is
 * forwarded as this component's own. Most methods forward straight to the queue, and the
 * convenience ones (stockroom, building, vehicle, replenish) put their order in front through
 * AddFirstOrder. OnDestroy unsubscribes and clears all orders.
 */
using System;
using Controllers;
using Gameplay.Buildings;
using Gameplay.Units.Characters;
using Gameplay.Units.Movements.Paths;
using Gameplay.Units.Orders;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player
{
    public class OrdersHandlers : MonoBehaviour
    {
        [SerializeField] private Group _group;
        [SerializeField] private PathDrawer _pathDrawer;
        [SerializeField] private int _maxOrdersInQueue;
        [Inject] private StockroomsController _stockroomsController;
        [Inject] private GameKeysController _gameKeysController;

        private OrdersQueue _ordersQueue;

        public event Action OnTriedToAddOrGiveOrder;

        public Order CurrentOrder => _ordersQueue.CurrentOrder;
        public bool IsOrderQueueEmpty => _ordersQueue.GetQueueLength() == 0;
        public OrdersQueue OrdersQueue => _ordersQueue;

        private void Awake()
        {
            _ordersQueue = new OrdersQueue(_group, _pathDrawer, _maxOrdersInQueue);
            _ordersQueue.OnTriedToAddOrGiveOrder += HandleTriedToAddOrGiveOrder;
        }

        private void OnDestroy()
        {
            _ordersQueue.OnTriedToAddOrGiveOrder -= HandleTriedToAddOrGiveOrder;

            ClearOrders();
        }
        private void HandleTriedToAddOrGiveOrder()
        {
            OnTriedToAddOrGiveOrder?.Invoke();
        }

        public void Execute()
        {
            _ordersQueue.ExecuteOrder();
        }

        /// <summary>
        /// True only when nothing is waiting in the queue and no order is running.
        /// </summary>
        public bool HasNoOrder()
        {
            return IsOrderQueueEmpty && _ordersQueue.CurrentOrder == null;
        }

        public void AddFirstOrder([NotNull] Order order)
        {
            _ordersQueue.AddFirstOrder(order);
        }

        /// <summary>
        /// Adds no order when the stockrooms controller finds no stockroom near the group's
        /// position.
        /// </summary>
        public void AddOrderMoveToNearestStockroom()
        {
            Building nearestStockroom = _stockroomsController.GetNearestStockroom(_group.Position);

            if (nearestStockroom != null)
            {
                _ordersQueue.AddFirstOrder(new MoveToBuildingOrder(nearestStockroom));
            }
        }

        public void AddOrderMoveToBuilding(Building building)
        {
            _ordersQueue.AddFirstOrder(new MoveToBuildingOrder(building));
        }

        public void AddOrderMoveToVehicle(Vehicle vehicle)
        {
            _ordersQueue.AddFirstOrder(new TakeVehicleOrder(vehicle));
        }

        /// <summary>
        /// A call with clearOrders true is turned into false while Shift is held. A caller's false
        /// is never turned into true.
        /// </summary>
        public void GiveOrder([NotNull] Order order, bool clearOrders = true)
        {
            if (clearOrders)
            {
                clearOrders = !_gameKeysController.IsShifPressed;
            }

            _ordersQueue.GiveOrder(order, clearOrders);
        }

        public void GoToHq()
        {
            // Goes to the headquarters' first entrance.
            GiveOrder(new MoveOrder(BuildingsController.MainHeadquarter.GetEntrances()[0]));
        }

        public void ClearOrders()
        {
            _ordersQueue.ClearOrders();
        }

        public void EndCurrentOrder()
        {
            _ordersQueue.EndCurrentOrder();
        }

        /// <summary>
        /// Skips only when a replenish order is already the current one. Otherwise it pushes a new
        /// one to the front and logs the group id.
        /// </summary>
        public void Replenish()
        {
            if (_ordersQueue.CurrentOrder is ReplenishOrder)
            {
                return;
            }
            
            _ordersQueue.AddFirstOrder(new ReplenishOrder());
            LogPrinter.PrintLog(text: "Replenish procedure started, concerns group with id: " + _group.Id,
                obj: null, fileType: "Player Action - ");
        }

        public void Block()
        {
            _ordersQueue.Block();
        }

        public void Unblock()
        {
            _ordersQueue.Unblock();
        }

        public void RestartCurrentOrder()
        {
            OrdersQueue.RestartCurrentOrder();
        }
    }
}
