/*
 * Holds the in-game clock for saving: elapsed gameplay seconds, calendar day, month and year, day
 * of the year, and time speed.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public struct TimeData
{
    [JsonProperty] public float GameplaySeconds { get; private set; }
    [JsonProperty] public int Day { get; private set; }
    [JsonProperty] public int Month { get; private set; }
    [JsonProperty] public int Year { get; private set; }
    [JsonProperty] public int DayOfYearInGame { get; private set; }
    [JsonProperty] public float TimeSpeed { get; private set; }

    /// <summary>
    /// The parameter order differs from the property order. For example, new TimeData(s, 45, 2, 1,
    /// 14, 1f) sets DayOfYearInGame to 45, Month to 2, Year to 1 and Day to 14.
    /// </summary>
    public TimeData(float gameplaySeconds, int dayOfYear, int month, int year, int day, float timeSpeed)
    {
        Day = day;
        GameplaySeconds = gameplaySeconds;
        DayOfYearInGame = dayOfYear;
        Month = month;
        Year = year;
        TimeSpeed = timeSpeed;
    }
}
