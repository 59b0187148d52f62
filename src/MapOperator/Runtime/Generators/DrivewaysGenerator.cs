/*
 * Turns each OSM object tagged service=driveway into a Driveway at its placement position, keyed
 * by OSM id, with UsesWays set.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MapObjects;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places driveways from service roads tagged as driveways.
    /// </summary>
    public class DrivewaysGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Driveways";

        protected override bool UsesWays => true;

        protected override MapObject Create(OsmObject osmObject, Vector3 position) => new Driveway(osmObject.OsmId, position);

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "service", "driveway");
    }
}
