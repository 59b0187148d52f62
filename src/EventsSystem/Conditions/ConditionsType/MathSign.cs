/*
 * Comparison operators for numeric conditions, stored in JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EventsSystem.Conditions.ConditionsType
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MathSign
    {
        Equal,
        Higher,
        Lower,
        HigherOrEqual,
        LowerOrEqual
    }
}
