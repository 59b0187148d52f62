/*
 * Maps marker ids to marker prefabs. GetMarker returns the prefab of the first entry whose id
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Expedition.Markers
{
    public class ExpeditionMarkersContainer : ScriptableObject
    {
        [SerializeField] private List<MarkerPrefab> markers;
        
        public Marker GetMarker(MarkerID id)
        {
            return markers.Find(p => p.id == id).marker;
        }
    }
}
