/*
 * Vehicle generation settings: the vehicle sets to draw from and a density per 100 meters, added
 * to the shared collision grid switch.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Drafts.Vehicles;
using UnityEngine;

namespace MapOperator.Runtime.Configs
{
    [CreateAssetMenu(menuName = "Configs/Map/Vehicles", fileName = "VehiclesGeneratorConfig")]
    public class VehiclesGeneratorConfig : MapObjectsGeneratorConfig
    {
        public List<VehicleSet> VehicleSets = new List<VehicleSet>();
        public float VehiclesPer100Meters = 1f;
    }
}
