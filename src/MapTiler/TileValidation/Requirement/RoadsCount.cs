/*
 * Reads the count of the zone amenity typed "road", not the roads list, using 0 when absent, and
 * compares it against value.
 */
using System;
using MapOperator.Runtime.Data.Dto;

namespace MapTiler.TileValidation.Requirement
{
    [Serializable]
    public class RoadsCount : Requirement
    {
        public Comparison.ComparisonOperators comparisonOperator;
        public int value;

        public override bool Validate(TileStats zone, TileStats center)
        {
            return Comparison.Compare(zone.amenities.Find(p=>p.type == "road")?.count ?? 0, value, comparisonOperator);
        }
    }
}
