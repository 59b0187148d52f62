/*
 * Research subgroup identifiers, with none first at zero, unlike ResearchID where none is 50; JSON
 * stores the names.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.Research
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ResearchTypeID
    {
        none,
        tech_infection,
        tech_med,
        tech_comms,
        tech_chem,
        tech_constr,
        tech_food,
        tech_arms,
        law_work,
        law_life,
        law_order,
        tech_gears
    }
}
