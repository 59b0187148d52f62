using System;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Metrics
{
    /// <summary>
    /// A length in real-world meters, set in the inspector and turned into world units by the map scale.
    /// </summary>
    [Serializable]
    public struct Meter
    {
        [SerializeField] private float value;

        public float Value => value;

        public Meter(float meters)
        {
            value = meters;
        }

        public float AsWorldUnits(MetricUnits units) => units.MeterToWorldUnits(value);

        public static implicit operator float(Meter meter) => meter.value;

        public override string ToString() => $"{value} m";
    }
}
