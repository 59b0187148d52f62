/*
 * Objects for which Has matches the highway key with street_lamp are picked out through the base
 * placement generator's Selects hook, and each becomes a StreetLight built by Create.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MapObjects;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places street lights from street lamp nodes.
    /// </summary>
    public class StreetLightGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "StreetLights";

        /// <summary>
        /// The new light keeps the source object's OsmId as its id and takes the position handed in
        /// by the base generator unchanged.
        /// </summary>
        protected override MapObject Create(OsmObject osmObject, Vector3 position) => new StreetLight(osmObject.OsmId, position);

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "highway", "street_lamp");
    }
}
