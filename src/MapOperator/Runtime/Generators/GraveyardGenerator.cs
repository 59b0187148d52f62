/*
 * Turns OSM objects tagged as cemetery landuse or amenity=grave_yard into Tombstones at their
 * placement positions, keyed by OSM id, with UsesWays set.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MapObjects;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places graveyards from cemetery areas.
    /// </summary>
    public class GraveyardGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Graveyards";

        protected override bool UsesWays => true;

        protected override MapObject Create(OsmObject osmObject, Vector3 position) => new Tombstone(osmObject.OsmId, position);

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "landuse", "cemetery") || Has(osmObject, "amenity", "grave_yard");
    }
}
