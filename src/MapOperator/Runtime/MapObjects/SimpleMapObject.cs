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

        /// <summary>
        /// The nearest point of the road graph of the active pathfinder; the object's own
        /// position when there is no road graph or no node.
        /// </summary>
        public Vector3 GetNearestRoadPoint()
        {
            if (AstarPath.active == null)
            {
                return Position;
            }

            foreach (var graph in AstarPath.active.data.graphs)
            {
                if (graph is Navigation.RoadGraph roadGraph)
                {
                    var nearest = roadGraph.GetNearest(Position);
                    return nearest.node != null ? nearest.position : Position;
                }
            }

            return Position;
        }
    }
}
