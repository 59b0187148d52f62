/*
 * Selects objects through Has with the railway key and the values rail, tram and light_rail, and
 * turns on UsesWays for the base placement generator. Create is not overridden, so the base class
 * decides what each selected object becomes.
 */
using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places rail and tram tracks.
    /// </summary>
    public class TracksGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Tracks";

        protected override bool UsesWays => true;

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "railway", "rail", "tram", "light_rail");
    }
}
