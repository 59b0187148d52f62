/*
 * Pairs one building with one point of interest; both readonly fields are fixed when the struct is
 * constructed.
 */
using Gameplay.Buildings;
using MapOperator.Runtime.Data.ConvertedData;

public struct BuilidingPoiData
{
    public readonly Building Building;
    public readonly PoiData PoiData;

    public BuilidingPoiData(Building building, PoiData poiData)
    {
        Building = building;
        PoiData = poiData;
    }
}
