/*
 * Fraction values a unit can belong to, Player being zero. JSON stores the member names, so
 * renaming one breaks existing data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.Units
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Fraction
    {
        Player,
        Infected,
        Bandits,
        Army,
        Survivors,
        Immigrants,
        Bandits_ransom
    }
}
