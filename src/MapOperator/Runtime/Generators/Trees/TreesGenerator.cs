/*
 * Selects objects through Has with natural=tree, and Create turns each selected object into a Tree
 * that keeps its OsmId and the position supplied by the base placement generator.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MapObjects;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Trees
{
    /// <summary>
    /// Places single trees from tree nodes.
    /// </summary>
    public class TreesGenerator : OsmObjectsPlacementGenerator
    {
        protected override string Category => "Trees";

        protected override MapObject Create(OsmObject osmObject, Vector3 position) => new Tree(osmObject.OsmId, position);

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "natural", "tree");
    }
}
