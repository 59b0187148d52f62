using System;
using System.Collections.Generic;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// Summary of one map tile as served by the tile statistics endpoint.
    /// </summary>
    [Serializable]
    public class TileStats
    {
        public TileBuildings buildings = new TileBuildings();
        public List<TileLandusage> landusages = new List<TileLandusage>();
        public List<TileAmenity> amenities = new List<TileAmenity>();
        public List<TileAmenity> roads = new List<TileAmenity>();
        public List<TilePlace> places = new List<TilePlace>();
        public byte connections;
    }
}
