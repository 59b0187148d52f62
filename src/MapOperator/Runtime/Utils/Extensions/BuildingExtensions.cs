using MapOperator.Runtime.MapObjects;

namespace MapOperator.Runtime.Utils.Extensions
{
    public static class BuildingExtensions
    {
        /// <summary>
        /// The lowest height among the building and all its parts, parts of parts included.
        /// </summary>
        public static float GetMinHeightOfAllBuildingParts(this Building building)
        {
            float min = building.Height;
            foreach (var part in building.BuildingsParts)
            {
                float partMin = GetMinHeightOfAllBuildingParts(part);
                if (partMin < min)
                {
                    min = partMin;
                }
            }

            return min;
        }
    }
}
