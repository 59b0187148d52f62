/*
 * Tracks live expedition markers in a list. Get returns the first marker whose Data targets the
 * given transform, and GetAntennas picks the markers of type Antenna.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Expedition.Markers
{
    public class MarkersManager : MonoBehaviour
    {
        private readonly List<Marker> _markers = new List<Marker>();
        
        public void Add(Marker marker)
        {
            _markers.Add(marker);
        }

        public void Remove(Marker marker)
        {
            _markers.Remove(marker);
        }

        public Marker Get(Transform markerTarget)
        {
            // A null target and an unmatched target both return null, and RemoveMarker relies on
            // that to skip unknown targets.
            return markerTarget != null ? _markers.Find(p => p.Data.Target == markerTarget) : null;
        }

        public List<Antenna> GetAntennas()
        {
            return _markers.OfType<Antenna>().ToList();
        }
    }
}
