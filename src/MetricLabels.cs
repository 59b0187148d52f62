/// <summary>
/// Factors are multipliers: yards × 0.9144 gives meters, square meters × 1.19599 gives square
/// yards.
/// </summary>
public class MetricLabels
{
	/// <summary>
	/// Abbreviation of meter
	/// </summary>
	public const string METER_ABBREVIATION = "m";

	/// <summary>
	/// Square meter
	/// </summary>
	public const string METER_SQUARE = "m²";

	/// <summary>
	/// Abbreviation of yard
	/// </summary>
	public const string YARD_ABBREVIATION = "yd";

	/// <summary>
	/// Square yard
	/// </summary>
	public const string SQUAREYARD_ABBREVIATION = "yd²";

	/// <summary>
	/// Convert Celsius to Fahrenheit
	/// </summary>
	public static float CelsiusToFahrenheit(float celsius)
	{
		// E.g. 100 °C gives 212 °F and -40 °C gives -40 °F.
		return (celsius * 9 / 5) + 32;
	}

	/// <summary>
	/// Convert yard to meter
	/// </summary>
	public const float YARD_TO_METER_CONVERTER = 0.9144f;

	/// <summary>
	/// Convert square meter to square yard
	/// </summary>
	public const float SQUAREMETER_TO_SQUAREYARD_CONVERTER = 1.19599f;
}
