/*
 * Holds the OSM highway values that count as roads and tests a road's type against them.
 */
using System;
using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData;

namespace MapOperator.Runtime.Generators.Navigation
{
    /// <summary>
    /// The OSM highway types that count as drivable or walkable roads.
    /// </summary>
    [Serializable]
    public class RoadsConfig
    {
        public List<string> RoadTypes = new List<string>
        {
            "motorway", "trunk", "primary", "secondary", "tertiary", "unclassified", "residential",
            "service", "living_street", "pedestrian", "motorway_link", "trunk_link", "primary_link",
            "secondary_link", "tertiary_link", "road"
        };

        /// <summary>
        /// False for a null road; the match is the exact, case-sensitive string equality that
        /// List.Contains uses.
        /// </summary>
        public bool ValidRoadType(RoadData road) => road != null && RoadTypes.Contains(road.Type);
    }
}
