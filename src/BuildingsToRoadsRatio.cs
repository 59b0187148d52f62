/*
 * Requirement that compares a zone's building count per road against a configured ratio, using a
 * configurable comparison operator.
 */
using MapTiler.TileValidation;
using MapTiler.TileValidation.Requirement;
using MapOperator.Runtime.Data.Dto;

public class BuildingsToRoadsRatio : Requirement
{
    public Comparison.ComparisonOperators comparisonOperator;
    public float ratio;
    
    public override bool Validate(TileStats zone, TileStats center)
    {
        // With no road amenity the count is 0, so the float division gives infinity, or NaN when
        // there are also zero buildings.
        float areaRoadCount = zone.amenities.Find(p => p.type == "road")?.count ?? 0;
        return Comparison.Compare(zone.buildings.count / areaRoadCount,  ratio, comparisonOperator);
    }
}
