/*
 * Passes when any zone landusage has type landusageType; the IsNullOrEmpty guard returns false
 * first, so no match is attempted on a missing list.
 */
using System;
using System.Linq;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Utils.Extensions;

namespace MapTiler.TileValidation.Requirement
{
    [Serializable]
    public class LandusageExist : Requirement
    {
        public string landusageType;
        
        public override bool Validate(TileStats zone, TileStats center)
        {
            if (zone.landusages.IsNullOrEmpty()) return false;
            
            return zone.landusages.Any(p => p.type == landusageType);
        }
    }
}
