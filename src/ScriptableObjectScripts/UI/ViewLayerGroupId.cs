/*
 * Identifiers for groups of view layers; JSON stores the member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ScriptableObjectScripts.UI
{
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ViewLayerGroupId
    {
        FullInfoGroup,
        LabelsGroup,
        ScavengeGroup,
        UIGroup,
        StructureOutlineGroup,
    }
}
