/// <summary>
/// Day or night as a two-value enum.
/// </summary>
public enum TimeOfDayType { Day, Night }
