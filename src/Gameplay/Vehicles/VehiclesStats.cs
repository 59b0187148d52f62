/*
 * Odin-serialized list of all VehicleData assets, searched linearly by id.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Vehicles
{
    public class VehiclesStats : SerializedScriptableObject
    {
        [SerializeField] public List<VehicleData> allVehicleStats = new List<VehicleData>();
        
        public VehicleData Get(VehicleType vehicleType) => GetById(vehicleType.ToString());

        /// <summary>
        /// Returns the first entry whose id matches; when none does, it logs an error and returns
        /// null.
        /// </summary>
        public VehicleData GetById(string id)
        {
            foreach (var stats in allVehicleStats)
            {
                if (stats.GetId() == id)
                    return stats;
            }
            Debug.LogError("VehicleStats GetById return null id=" + id);
            return null;
        }


        internal void RemoveEmpty()
        {
            // Iterates backwards so that RemoveAt doesn't shift entries that haven't been checked
            // yet.
            for (var i = allVehicleStats.Count - 1; i >= 0; i--)
            {
                if (allVehicleStats[i] == null)
                    allVehicleStats.RemoveAt(i);
            }
        }
    }
}
