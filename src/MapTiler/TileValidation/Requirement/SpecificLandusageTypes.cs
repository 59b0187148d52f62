/*
 * Passes only when exactly one type is configured and every zone landusage has it; an empty
 * landusage list also passes, since All is true for no elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapOperator.Runtime.Data.Dto;

namespace MapTiler.TileValidation.Requirement
{
    [Serializable]
    public class SpecificLandusageTypes : Requirement
    {
        public List<string> landusageType;
    
        public override bool Validate(TileStats zone, TileStats center)
        {
            return landusageType.Count == 1 && zone.landusages.All(p => p.type == landusageType[0]);
        }
    }
}
