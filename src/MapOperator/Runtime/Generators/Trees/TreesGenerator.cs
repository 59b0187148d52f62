using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators.Trees
{
    /// <summary>
    /// Places single trees from tree nodes.
    /// </summary>
    public class TreesGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Trees";

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "natural", "tree");
    }
}
