/*
 * Immutable message with a resource ID and the quantity added, kept as a float so fractional
 * amounts fit.
 */
using Gameplay.GameResources;

namespace Gameplay.Signals
{
    public readonly struct ResourceAddedToStockroomSignal
    {
        public readonly ResourceID ID;
        public readonly float Quantity;

        public ResourceAddedToStockroomSignal(ResourceID id, float quantity)
        {
            Quantity = quantity;
            ID = id;
        }
    }
}
