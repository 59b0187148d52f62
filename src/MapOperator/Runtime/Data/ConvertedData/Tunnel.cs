using System.Collections.Generic;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Data.ConvertedData
{
    /// <summary>
    /// A passage through a building: its centre line and the wall openings (gates) it crosses.
    /// </summary>
    public class Tunnel
    {
        public Vector2[] Positions { get; }
        public List<Segment2> Gates { get; } = new List<Segment2>();

        public Tunnel(Vector2[] positions)
        {
            Positions = positions;
        }
    }
}
