/*
 * Adds nothing to SimpleMapObject; only an id and a position are kept.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class Tree : SimpleMapObject
    {
        public Tree(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
