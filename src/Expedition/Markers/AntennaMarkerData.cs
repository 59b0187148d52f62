/*
 * Marker data for a tower: the base receives the tower's transform, and the tower itself stays
 * available.
 */
using Gameplay.Rebuilding.Towers;
using UnityEngine;

namespace Expedition.Markers
{
    public class AntennaMarkerData : DefaultMarkerData
    {
        public readonly Tower Antenna;
        
        public AntennaMarkerData(Tower antenna) : base(antenna.transform)
        {
            Antenna = antenna;
        }
    }
}
