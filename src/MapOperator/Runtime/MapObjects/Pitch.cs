/*
 * Adds nothing to SimpleMapObject; only its id and position are kept.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class Pitch : SimpleMapObject
    {
        public Pitch(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
