/*
 * Temperature unit, Celsius or Fahrenheit, with Celsius as zero.
 */
namespace Settings
{
    public enum TemperatureUnits
    {
        Celsius,
        Fahrenheit
    }
}
