/*
 * Adds nothing to SimpleMapObject; it keeps only an id and a position.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class StreetLight : SimpleMapObject
    {
        public StreetLight(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
