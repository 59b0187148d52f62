/*
 * Turns an OrderDraft into a concrete Order. The draft's type picks the order class: types that
 * need an argument look their target up through ObjectsFinder, and Move asks the spawn system for
 * a marker position. Each non-empty action id is copied onto the order and hooked to the matching
 * order event, so the ending fires a StartActionSignal with that id on the SignalBus. Resolve
 * returns null when a needed argument cannot be found, so callers must check for it.
 */
using System;
using System.Collections.Generic;
using Gameplay.Buildings;
using EventsSystem.Signals;
using Gameplay.ObjectsSearching;
using Gameplay.Units.Orders;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Gameplay.Units.Orders
{
    using SpawnSystem;

    [UsedImplicitly]
    public class OrderDraftResolver
    {
        /// <summary>
        /// Reused by every TryGetArgument call; only its first entry is read after each search.
        /// </summary>
        private readonly List<ISearchableObject> _resultBuffer = new List<ISearchableObject>();

        [Inject]
        private SpawnSystemController _spawnSystemController;
        [Inject]
        private ObjectsFinder _objectsFinder;
        [Inject]
        private SignalBus _signalBus;

        public Order Resolve(OrderDraft draft)
        {
            Order order = null;

            switch (draft.Type)
            {
                case OrderType.Move:
                    // If the marker lands on a building, the unit goes to one of its entrances,
                    // picked at random; otherwise it goes to the marker position itself.
                    SpawnSystemController.MarkerPositionResult markerResult = _spawnSystemController.GetMarkerPosition(draft.SpecificPosition);

                    var building = markerResult.Clickable as Building;
                    switch (building)
                    {
                        case null:
                            order = new MoveOrder(markerResult.Position, true);
                            break;
                        default:
                            order = new MoveOrder(building.GetEntrances().GetRandom(), true);
                            break;
                    }
                    break;
                case OrderType.Attack:
                    // Types that need an argument read ArgumentsSpecification[0], so the draft
                    // must carry at least one entry; a failed lookup has already been logged and
                    // yields null.
                    if (!TryGetArgument(draft.Type, draft.ArgumentsSpecification[0], out Group enemyGroup))
                        return null;
                    order = new AttackGroupOrder(enemyGroup);
                    break;
                case OrderType.MoveToBuilding:
                    if (!TryGetArgument(draft.Type, draft.ArgumentsSpecification[0], out Building buildingToMove))
                        return null;
                    order = new MoveToBuildingOrder(buildingToMove, false);
                    break;
                case OrderType.TakeVehicle:
                    if (!TryGetArgument(draft.Type, draft.ArgumentsSpecification[0], out Vehicle vehicle))
                        return null;
                    order = new TakeVehicleOrder(vehicle);
                    break;
                case OrderType.Stay:
                    order = new StayOrder();
                    break;
                case OrderType.Follow:
                    if (TryGetArgument(draft.Type, draft.ArgumentsSpecification[0], out Group followGroup))
                        order = new FollowOrder(followGroup);
                    else
                        return null;
                    break;
                case OrderType.MoveToZone:
                    order = new MoveToZoneOrder(20f, false);
                    break;
                default:
                    // Types without a case here throw instead of returning a null order.
                    throw new ArgumentOutOfRangeException();
            }

            order.PriorityOverTargetSelector = draft.PriorityOverTargetSelector;

            // Only ids that are set get a handler, so an empty id fires no signal; each handler
            // reads the id back from the order, which is why the id is copied before subscribing.
            if (!string.IsNullOrEmpty(draft.CompleteActionId))
            {
                order.CompleteActionId = draft.CompleteActionId;
                order.OnCompleted += StartCompleteAction;
            }

            if (!string.IsNullOrEmpty(draft.FailedActionId))
            {
                order.FailedActionId = draft.FailedActionId;
                order.OnFailed += StartFailedAction;
            }

            if (!string.IsNullOrEmpty(draft.ObsoleteActionId))
            {
                order.ObsoleteActionId = draft.ObsoleteActionId;
                order.OnTargetObsolete += StartObsoleteAction;
            }

            if (!string.IsNullOrEmpty(draft.CanceledActionId))
            {
                order.CanceledActionId = draft.CanceledActionId;
                order.OnCanceled += StartCancelAction;
            }

            return order;
        }

        /// <summary>
        /// The four handlers differ only in which of the order's ids they send.
        /// </summary>
        private void StartCompleteAction(Order order)
        {
            _signalBus.Fire(new StartActionSignal(order.CompleteActionId));
        }
        private void StartFailedAction(Order order)
        {
            _signalBus.Fire(new StartActionSignal(order.FailedActionId));
        }
        private void StartObsoleteAction(Order order)
        {
            _signalBus.Fire(new StartActionSignal(order.ObsoleteActionId));
        }
        private void StartCancelAction(Order order)
        {
            _signalBus.Fire(new StartActionSignal(order.CanceledActionId));
        }

        /// <summary>
        /// Searches once with the specification and looks only at the first entry of the buffer; if
        /// that entry is missing or not a T, it logs an error naming the order type and returns
        /// false with result left at default.
        /// </summary>
        private bool TryGetArgument<T>(OrderType type, ObjectsSearchSpecification searchSpecification, out T result) where T : ISearchableObject
        {
            result = default;
            _objectsFinder.Find(searchSpecification, _resultBuffer);

            if (_resultBuffer.Count == 0 || !(_resultBuffer[0] is T))
            {
                Debug.LogError($"Wrong argument specification for order draft of type {type}");
                return false;
            }
            
            result = (T) _resultBuffer[0];

            return true;
        }
    }
}
