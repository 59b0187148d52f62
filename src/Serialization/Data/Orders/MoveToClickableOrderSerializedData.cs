/*
 * Saves an order to move to a clickable object by keeping only that object's Id. Deserialize looks
 * the Id up among the objects held by the injected markers controller and rebuilds the order. It
 * returns null when no object with that Id exists.
 */
using EventsSystem;
using GameInput;
using Gameplay.ObjectsSearching;
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Serialization.Data.Orders
{
    public class MoveToClickableOrderSerializedData : OrderSerializedData
    {
        /// <summary>
        /// Filled by Zenject, not by JSON. It must be injected before Deserialize runs, or the
        /// lookup reads a null controller.
        /// </summary>
        [Inject] private MarkersController _markersController;

        [JsonProperty]
        public string ClickableId { get; private set; }

        /// <summary>
        /// Private and marked as the JSON constructor, so the JSON reader can create the object
        /// while other code must build it from an order.
        /// </summary>
        [JsonConstructor]
        private MoveToClickableOrderSerializedData()
        {
        }

        public MoveToClickableOrderSerializedData(MoveToClickableOrder moveOrder) : base(moveOrder)
        {
            ClickableId = moveOrder.ClickableToVisit.Id;
        }

        /// <summary>
        /// A null result means the target is gone. For example, with ClickableId "a" and no marker
        /// whose Id is "a", GetClickableById returns null and so does this method.
        /// </summary>
        protected override Order Deserialize()
        {
            ClickableMonoBehaviour reachObjectAsInteractable = GetClickableById(ClickableId);

            if (!reachObjectAsInteractable)
            {
                return null;
            }
                
            return new MoveToClickableOrder(reachObjectAsInteractable);
        }
        
        /// <summary>
        /// A linear scan that returns the first marker whose Id matches. Every object in the
        /// markers controller must be an EventMarker, or the cast throws InvalidCastException.
        /// </summary>
        private ClickableMonoBehaviour GetClickableById(string clickableId)
        {
            foreach (ISearchableObject searchableObject in _markersController.Objects)
            {
                EventMarker eventMarker = (EventMarker) searchableObject;
                if (eventMarker.Id == clickableId)
                {
                    return eventMarker;
                }
            }

            return null;
        }
    }
}
