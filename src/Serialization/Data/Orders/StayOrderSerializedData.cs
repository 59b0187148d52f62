/*
 * Saves a stay order: an optional position, and the ID of the building it refers to when the
 * target is a Building. Deserialize always returns a new order. It sets the position only if one
 * was saved, and the building only if the ID is found in the injected buildings controller.
 */
using Controllers;
using Gameplay.Buildings;
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Serialization.Data.Orders
{
    public class StayOrderSerializedData : OrderSerializedData
    {
        [JsonProperty] private Vector3 _stayPosition;
        /// <summary>
        /// Vector3 cannot be null, so this flag records whether _stayPosition holds a real value.
        /// Without it, a saved zero vector and no position would look the same.
        /// </summary>
        [JsonProperty] private bool _hasValue;
        /// <summary>
        /// Stays 0 when the target was not a Building. Deserialize then looks up ID 0 and sets no
        /// building unless one is registered under that ID.
        /// </summary>
        [JsonProperty] private long _buildingId;

        [Inject] private BuildingsController _buildingsController;

        [JsonConstructor]
        private StayOrderSerializedData()
        {
        }

        public StayOrderSerializedData(StayOrder moveOrder) : base(moveOrder)
        {
            _hasValue = moveOrder.StayPosition.HasValue;
            if (moveOrder.StayPosition.HasValue)
                _stayPosition = moveOrder.StayPosition.Value;

            if (moveOrder.Enterable is Building building)
                _buildingId = building.ID;
        }

        protected override Order Deserialize()
        {
            StayOrder stayOrder = new StayOrder();

            if (_hasValue)
                stayOrder.StayPosition = _stayPosition;

            // A missing ID is not an error; the order is returned without a building.
            if (_buildingsController.BuildingsToId.TryGetValue(_buildingId, out Building enterable))
                stayOrder.Enterable = enterable;
            
            return stayOrder;
        }
    }
}
