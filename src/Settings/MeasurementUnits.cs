/*
 * Unit system, metric or imperial, with metric as zero.
 */
namespace Settings
{
    public enum MeasurementUnits
    {
        Metric,
        Imperial
    }
}
