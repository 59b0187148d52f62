/*
 * Places a Pitch for every point or way tagged leisure=pitch, under the "Pitches" category.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MapObjects;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places sport pitches.
    /// </summary>
    public class PitchGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Pitches";

        /// <summary>
        /// Ways also count; a way's pitch is placed at its outline's first point.
        /// </summary>
        protected override bool UsesWays => true;

        protected override MapObject Create(OsmObject osmObject, Vector3 position) => new Pitch(osmObject.OsmId, position);

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "leisure", "pitch");
    }
}
