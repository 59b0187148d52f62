/// <summary>
/// Names the two server zones, US and EU, as enum values.
/// </summary>
public enum AmplitudeServerZone
{
    US, EU
}
