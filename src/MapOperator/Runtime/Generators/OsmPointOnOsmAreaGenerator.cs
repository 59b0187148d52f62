using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places point features that stand for an area: playgrounds and parkings.
    /// </summary>
    public class OsmPointOnOsmAreaGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "AreaPoints";

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "leisure", "playground") || Has(osmObject, "amenity", "parking");
    }
}
