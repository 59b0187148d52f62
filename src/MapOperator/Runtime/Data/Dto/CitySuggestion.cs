using System;
using System.Collections.Generic;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// One place found by the city search (a GeoJSON feature): its names, its surrounding regions
    /// and its position as [longitude, latitude].
    /// </summary>
    [Serializable]
    public class CitySuggestion
    {
        public string id;
        public string text;
        public string place_name;
        public List<CityContext> context;
        public CityGeometry geometry;
        public Dictionary<string, string> translations;
    }
}
