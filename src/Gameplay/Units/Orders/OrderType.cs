/*
 * Kinds of unit orders with None as the default; JSON stores the member names, so renaming one
 * breaks existing data.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Gameplay.Units.Orders
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderType
    {
        None,
        Move,
        Attack,
        MoveToBuilding,
        TakeVehicle,
        Stay,
        Follow,
        MoveToZone
    }
}
