/*
 * Holds the single water test shared by LandsGenerator, which skips lands that pass it, and
 * WaterMeshGenerator, which meshes only those. Each land of the shared list therefore ends up in
 * exactly one of the two meshes.
 */
using System.Collections.Generic;

namespace MapOperator.Runtime.Generators.Terrains
{
    public static class WaterMeshes
    {
        public static bool IsWater(IDictionary<string, string> tags)
        {
            // Untagged lands are not water, so they become land meshes.
            if (tags == null)
            {
                return false;
            }

            // Any water key counts whatever its value. The other keys need one of the listed
            // values: natural water or bay, landuse reservoir or basin, or waterway riverbank.
            return tags.ContainsKey("water") || tags.TryGetValue("natural", out var natural) && (natural == "water" || natural == "bay")
                || tags.TryGetValue("landuse", out var landuse) && (landuse == "reservoir" || landuse == "basin")
                || tags.TryGetValue("waterway", out var waterway) && waterway == "riverbank";
        }
    }
}
