using System;
using System.Collections.Generic;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// A city lying on a map tile, with its population and position in degrees.
    /// </summary>
    [Serializable]
    public class TileCitySuggestion
    {
        public string name;
        public string country;
        public float population;
        public float lat;
        public float lon;
        public List<TileCityName> nameTags = new List<TileCityName>();
    }
}
