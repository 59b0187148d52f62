/*
 * Top research category, technology or law, with none last; JSON stores the names.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Gameplay.Research
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResearchGroup
    {
        technology,
        law,
        none
    }
}
