/*
 * Chooses which OSM objects this placement generator handles, filing them under the Barriers
 * category.
 */
using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places barriers (walls excepted) from "barrier" tags.
    /// </summary>
    public class BarriersGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Barriers";

        protected override bool UsesWays => true;

        /// <summary>
        /// A barrier tag is enough, except for the city_wall value.
        /// </summary>
        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "barrier") && !Has(osmObject, "barrier", "city_wall");
    }
}
