/*
 * Passes when the merged zone's building count compares against value under comparisonOperator, as
 * judged by Comparison.Compare.
 */
using System;
using MapOperator.Runtime.Data.Dto;

namespace MapTiler.TileValidation.Requirement
{
    [Serializable]
    public class BuildingsCount : Requirement
    {
        public Comparison.ComparisonOperators comparisonOperator;
        public int value;

        public override bool Validate(TileStats zone, TileStats center)
        {
            return Comparison.Compare(zone.buildings.count, value, comparisonOperator);
        }
    }
}
