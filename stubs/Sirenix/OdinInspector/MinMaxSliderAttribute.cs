// Stand-in for Odin Inspector's MinMaxSliderAttribute: an editor range slider for a Vector2; it only holds the limits.
using System;

namespace Sirenix.OdinInspector
{
    public class MinMaxSliderAttribute : Attribute
    {
        public float MinValue;
        public float MaxValue;

        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
