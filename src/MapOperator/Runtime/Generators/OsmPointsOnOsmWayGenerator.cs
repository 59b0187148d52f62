using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places point features that sit on ways: gates, bollards, traffic calming.
    /// </summary>
    public class OsmPointsOnOsmWayGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "WayPoints";

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "barrier", "gate", "bollard") || Has(osmObject, "traffic_calming");
    }
}
