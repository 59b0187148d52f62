/*
 * State kinds, serialized to JSON by name via StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Core.States
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StateType
    {
        Idle, Inactive, Climb, InWater, ExchangeInactive, Hiding
    }
}
