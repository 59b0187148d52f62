using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places street furniture: benches, fountains, bicycle stands, picnic tables, flagpoles.
    /// </summary>
    public class DecorationsGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Decorations";

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "amenity", "bench", "fountain", "bicycle_parking") || Has(osmObject, "leisure", "picnic_table") || Has(osmObject, "man_made", "flagpole");
    }
}
