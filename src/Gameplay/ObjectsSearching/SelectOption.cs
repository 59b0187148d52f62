/*
 * How many matches a search returns: the first, a random one, or all.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.ObjectsSearching
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SelectOption
    {
        First,
        Random,
        All,
    }
}
