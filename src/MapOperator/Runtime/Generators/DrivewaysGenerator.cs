using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places driveways from service roads tagged as driveways.
    /// </summary>
    public class DrivewaysGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Driveways";

        protected override bool UsesWays => true;

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "service", "driveway");
    }
}
