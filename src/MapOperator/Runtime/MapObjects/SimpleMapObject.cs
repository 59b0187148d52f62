using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// A small object placed on or around another map object (entrance, roof element, balcony, banner).
    /// </summary>
    public class SimpleMapObject : MapObject
    {
        private readonly long _id;

        public Vector3 Position { get; set; }
        public Bounds Bounds { get; set; }

        public SimpleMapObject(long id, Vector3 position)
        {
            _id = id;
            Position = position;
            Bounds = new Bounds(position, Vector3.zero);
        }

        public override long ID => _id;
    }
}
