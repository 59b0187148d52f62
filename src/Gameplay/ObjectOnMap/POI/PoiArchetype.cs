/*
 * Point of interest archetypes as bit flags, so several can be combined with bitwise OR.
 */
using System;

namespace Gameplay.ObjectOnMap.POI
{
    [Flags]
    public enum PoiArchetype
    {
        None=0,
        Research = 1 << 0,
        /// <summary>
        /// Bit 1 is skipped: Drugs starts at 1 &lt;&lt; 2, so the value 2 matches no member.
        /// </summary>
        Drugs = 1 << 2,
        Tools = 1 << 3,
        Food = 1 << 4,
        Bakery = 1 << 5,
        Barn = 1 << 6,
        Fuel = 1 << 7,
        Gun = 1 << 8,
        Parking = 1 << 9,
        Expedition = 1 << 10,
        Warehouse = 1 << 11,
        Sport = 1 << 12,
        Museum = 1 << 13,
    }
}
