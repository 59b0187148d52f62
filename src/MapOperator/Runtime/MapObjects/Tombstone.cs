/*
 * Keeps only an id and a fixed position. Unlike SimpleMapObject, it has no bounds and its position
 * can't be changed after construction.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// A grave of a graveyard.
    /// </summary>
    public class Tombstone : MapObject
    {
        private readonly long _id;

        public Vector3 Position { get; }

        public Tombstone(long id, Vector3 position)
        {
            _id = id;
            Position = position;
        }

        public override long ID => _id;
    }
}
