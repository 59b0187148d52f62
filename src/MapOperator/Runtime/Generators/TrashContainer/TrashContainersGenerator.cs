/*
 * Selects objects through Has with the amenity key and the values waste_basket, waste_disposal and
 * recycling. Each selected object becomes a TrashContainer carrying its OsmId and the position
 * given by the base placement generator.
 */
using MapOperator.Runtime.Data.Dto;
using UnityEngine;

namespace MapOperator.Runtime.Generators.TrashContainer
{
    /// <summary>
    /// Places bins and recycling containers.
    /// </summary>
    public class TrashContainersGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "TrashContainers";

        /// <summary>
        /// The type is written with its namespace so that it does not resolve to the enclosing
        /// TrashContainer namespace.
        /// </summary>
        protected override MapObjects.MapObject Create(OsmObject osmObject, Vector3 position) => new MapObjects.TrashContainer(osmObject.OsmId, position);

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "amenity", "waste_basket", "waste_disposal", "recycling");
    }
}
