/*
 * Passes when the zone's summed building volume, rather than its count, meets value under
 * comparisonOperator through Comparison.Compare.
 */
using System;
using MapOperator.Runtime.Data.Dto;

namespace MapTiler.TileValidation.Requirement
{
    [Serializable]
    public class BuildingsVolume : Requirement
    {
        public Comparison.ComparisonOperators comparisonOperator;
        public int value;

        public override bool Validate(TileStats zone, TileStats center)
        {
            return Comparison.Compare(zone.buildings.totalVolume, value, comparisonOperator);
        }
    }
}
