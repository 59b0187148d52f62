/*
 * Unlike BuildingsCount, compares only the center tile's building count, not the merged zone's,
 * against value with comparisonOperator.
 */
using System;
using MapOperator.Runtime.Data.Dto;

namespace MapTiler.TileValidation.Requirement
{
    [Serializable]
    public class CenterTileBuildingsCount : Requirement
    {
        public Comparison.ComparisonOperators comparisonOperator;
        public int value;

        public override bool Validate(TileStats zone, TileStats center)
        {
            return Comparison.Compare(center.buildings.count, value, comparisonOperator);
        }
    }
}
