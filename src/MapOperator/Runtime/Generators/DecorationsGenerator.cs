/*
 * Turns each selected OSM object into a Decoration at its placement position, keyed by OSM id.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MapObjects;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places street furniture: benches, fountains, bicycle stands, picnic tables, flagpoles.
    /// </summary>
    public class DecorationsGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Decorations";

        protected override MapObject Create(OsmObject osmObject, Vector3 position) => new Decoration(osmObject.OsmId, position);

        /// <summary>
        /// The tags checked are amenity bench, fountain or bicycle_parking, leisure picnic_table,
        /// and man_made flagpole.
        /// </summary>
        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "amenity", "bench", "fountain", "bicycle_parking") || Has(osmObject, "leisure", "picnic_table") || Has(osmObject, "man_made", "flagpole");
    }
}
