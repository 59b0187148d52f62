using MapOperator.Runtime.MapObjects;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// The name label of a street, placed at the middle of its longest road.
    /// </summary>
    public class StreetName : MapObject
    {
        private readonly long _id;

        public string Name { get; }
        public Vector3 Position { get; }

        public StreetName(long id, string name, Vector3 position)
        {
            _id = id;
            Name = name;
            Position = position;
        }

        public override long ID => _id;
    }
}
