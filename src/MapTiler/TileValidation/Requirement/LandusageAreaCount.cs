/*
 * Compares the zone area of the first landusage entry whose type equals landusageType against
 * value; when no entry has that type, the area is taken as 0.
 */
using System;
using MapOperator.Runtime.Data.Dto;

namespace MapTiler.TileValidation.Requirement
{
    [Serializable]
    public class LandusageAreaCount : Requirement
    {
        public string landusageType;
        public Comparison.ComparisonOperators comparisonOperator;
        public float value;
    
        public override bool Validate(TileStats zone, TileStats center)
        {
            return Comparison.Compare(zone.landusages.Find(p=>p.type == landusageType)?.area ?? 0, value, comparisonOperator);
        }
    }
}
