/*
 * A simple map object with only an id and a world position.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class Driveway : SimpleMapObject
    {
        public Driveway(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
