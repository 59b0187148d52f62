using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class Tombstone : SimpleMapObject
    {
        public Tombstone(long id, Vector3 position) : base(id, position)
        {
        }
    }
}
