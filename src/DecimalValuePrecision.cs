/// <summary>
/// Number of decimal places to use for values between minValue and maxValue.
/// </summary>
[System.Serializable]
public struct DecimalValuePrecision
{
    public double minValue;
    public double maxValue;
    public int decimalPlaces;
}
