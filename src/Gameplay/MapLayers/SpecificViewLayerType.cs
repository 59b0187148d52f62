/*
 * Identifiers for single map view layers. JSON stores the member name, so reordering members keeps
 * saved text valid while renaming one does not.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.MapLayers
{
    
[JsonConverter(typeof(StringEnumConverter))]
    public enum SpecificViewLayerType
    {
        LabelsLayer,
        ScavengeViewLayer,
        ResourceViewLayer,
        VehiclesIconLayer,
        SquadsIconLayer,
        BuildingsIconLayer,
        OutlinesLayer,
        AreaWorkIconLayer,
        MainUILayer,
        SquadsFullInfoLayer,
        BuildingsFullInfoLayer,
        HordePointerLayer,
    }
}
