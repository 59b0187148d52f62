using MapOperator.Runtime.Data.ConvertedData;
using UnityEngine;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// Chooses the wall and roof colours of a generated building from its OSM data.
    /// </summary>
    public interface IOsmBuildingColorProvider
    {
        Color Get(BuildingData buildingData);

        Color GetRoofColor(BuildingData buildingData);
    }
}
