/*
 * A simple map object with only an id and a world position.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class Decoration : SimpleMapObject
    {
        public Decoration(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
