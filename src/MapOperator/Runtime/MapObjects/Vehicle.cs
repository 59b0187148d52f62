/*
 * Adds nothing to SimpleMapObject beyond its own type; it keeps id and position.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class Vehicle : SimpleMapObject
    {
        public Vehicle(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
