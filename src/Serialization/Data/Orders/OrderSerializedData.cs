/*
 * Base for saved orders. It stores the fields every order shares, while subclasses store their own
 * data and rebuild the concrete order. DeserializeOrder calls the subclass's Deserialize and then
 * copies the saved action ids and the priority flag onto the result, so subclasses need not
 * restore them.
 */
using Gameplay.Units.Orders;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Serialization.Data.Orders
{
    public abstract class OrderSerializedData
    {
        [JsonProperty] public bool PriorityOverTargetSelector { get; private set; }
        [JsonProperty] public string CompleteActionId { get; private set; }
        [JsonProperty] public string FailedActionId { get; private set; }
        [JsonProperty] public string ObsoleteActionId { get; private set; }
        [JsonProperty] public string CanceledActionId { get; private set; }

        [CanBeNull]
        protected abstract Order Deserialize();

        /// <summary>
        /// Used by subclasses' deserialization constructors, which leave these properties for the
        /// JSON reader to fill.
        /// </summary>
        protected OrderSerializedData()
        {
        }

        protected OrderSerializedData(Order order)
        {
            PriorityOverTargetSelector = order.PriorityOverTargetSelector;
            CompleteActionId = order.CompleteActionId;
            FailedActionId = order.FailedActionId;
            ObsoleteActionId = order.ObsoleteActionId;
            CanceledActionId = order.CanceledActionId;
        }

        [CanBeNull]
        public Order DeserializeOrder()
        {
            var order = Deserialize();

            // A null from the subclass, such as a target tile that can no longer be found, is
            // passed straight through.
            if (order == null)
                return null;

            order.CompleteActionId = CompleteActionId;
            order.FailedActionId = FailedActionId;
            order.ObsoleteActionId = ObsoleteActionId;
            order.CanceledActionId = CanceledActionId;
            order.PriorityOverTargetSelector = PriorityOverTargetSelector;
            return order;
        }
    }
}
