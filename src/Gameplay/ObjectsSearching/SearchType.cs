/*
 * Kinds of objects a search looks for, including variants limited to a squad's range; JSON stores
 * the member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.ObjectsSearching
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SearchType
    {
        Squad,
        Group,
        Building,
        Farm,
        Wall,
        Tower,
        Vehicle,
        EventMarker,
        Land,
        BuildingInSquadRange,
        AdaptedBuilding,
        DetectableObjectsInSquadRange,
    }
}
