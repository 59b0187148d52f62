using System;

namespace MapOperator.Runtime.Utils.Metrics
{
    /// <summary>
    /// The scale between real-world meters and world units of a generated map. The default value
    /// maps one meter to one world unit.
    /// </summary>
    [Serializable]
    public struct MetricUnits
    {
        private readonly float _metersPerUnit;

        public MetricUnits(float metersPerUnit)
        {
            _metersPerUnit = metersPerUnit;
        }

        public float MetersPerUnit => _metersPerUnit > 0f ? _metersPerUnit : 1f;

        public float MeterToWorldUnits(float meters) => meters / MetersPerUnit;

        public float MeterToWorldUnits(Meter meters) => meters.Value / MetersPerUnit;

        public float WorldUnitsToMeters(float units) => units * MetersPerUnit;
    }
}
