/*
 * Chooses which OSM objects this placement generator handles, filing them under the Crossings
 * category.
 */
using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places pedestrian crossings from crossing nodes.
    /// </summary>
    public class CrossingGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Crossings";

        /// <summary>
        /// An object qualifies by either test, highway with the crossing value or a crossing tag.
        /// </summary>
        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "highway", "crossing") || Has(osmObject, "crossing");
    }
}
