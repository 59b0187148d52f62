/*
 * Logical And/Or operator, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EventsSystem
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MathOperator
    {
        And,
        Or
    }
}
