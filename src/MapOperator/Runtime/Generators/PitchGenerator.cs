using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places sport pitches.
    /// </summary>
    public class PitchGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Pitches";

        protected override bool UsesWays => true;

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "leisure", "pitch");
    }
}
