using System;
using System.Collections.Generic;

namespace MapOperator.Runtime.Drafts.Vehicles
{
    /// <summary>
    /// Vehicles placed on roads of the given OSM highway types.
    /// </summary>
    [Serializable]
    public class VehicleSet
    {
        public List<string> RoadTypes = new List<string>();
        public List<VehicleConfig> VehicleConfigs = new List<VehicleConfig>();
    }
}
