/*
 * Group stances, two about movement and two about firing, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.Units
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum GroupStanceId
    {
        MoveAtWill,
        HoldYourGround,
        FireAtWill,
        HoldYourFire
    }
}
