/*
 * Adds nothing to SimpleMapObject; the id and position are all it keeps.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class TrashContainer : SimpleMapObject
    {
        public TrashContainer(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
