/*
 * Pairs a marker ID with its Marker prefab reference.
 */
namespace Expedition.Markers
{
    using System;

    public enum MarkerID
    {
        Zone,
        Grid,
        Antena
    }

    [Serializable]
    public struct MarkerPrefab
    { 
        public MarkerID id;
        public Marker marker;
    }
}
