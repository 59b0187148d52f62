/*
 * Picks the closest or farthest match, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.ObjectsSearching
{
[JsonConverter(typeof(StringEnumConverter))]
    public enum DistanceCompereOption
    {
        Closest,
        Farthest,
        }
}
