/*
 * GeoJSON point of a city result; starts as a two-element array.
 */
using System;

namespace MapOperator.Runtime.Data.Dto
{
    [Serializable]
    public class CityGeometry
    {
        public string type = "Point";
        public double[] coordinates = new double[2];
    }
}
