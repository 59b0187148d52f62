// Stand-in for Odin Inspector's UnitAttribute: an editor unit label shown next to a number; it only holds the unit text.
using System;

namespace Sirenix.OdinInspector
{
    public class UnitAttribute : Attribute
    {
        public string Unit;

        public UnitAttribute(string unit)
        {
            Unit = unit;
        }
    }
}
