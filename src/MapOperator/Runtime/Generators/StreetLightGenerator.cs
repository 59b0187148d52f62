using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places street lights from street lamp nodes.
    /// </summary>
    public class StreetLightGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "StreetLights";

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "highway", "street_lamp");
    }
}
