/*
 * Filters a search can apply, such as id, type, fraction, marker, state, adaptation, point of
 * interest group or scavenge not started; JSON stores the names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.ObjectsSearching
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SearchConditions
    {
        SpecificId,
        SpecificType,
        SpecificFraction,
        IsAbandon,
        IsAdapted,
        SpecificMarker,
        SpecificState,
        ContainsPoiGroup,
        ScavengeNotStarted
    }
}
