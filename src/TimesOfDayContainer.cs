/*
 * Defines an asset that holds a maximum shadow strength and an ordered list of time-of-day
 * entries, each with a type, a sprite, and sun and moon intensities. Entries are read by index
 * from 0 to TimesOfDayCount minus 1; any other index throws IndexOutOfRangeException.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "TimesOfDayContainer", menuName = "Game Settings Containers/Gameplay/TimesOfDayContainer")]
public class TimesOfDayContainer : ScriptableObject
{
    [SerializeField]
    private float maxShadowsStrength;

    [SerializeField]
    private TimeOfDay[] timeOfDays;

    public float MaxShadowsStrength => maxShadowsStrength;

    public int TimesOfDayCount => timeOfDays.Length;

    public TimesOfDayContainer()
    {
        // Starts with an empty array, so TimesOfDayCount is 0 rather than throwing before data is
        // assigned.
        timeOfDays = Array.Empty<TimeOfDay>();
    }

    public TimeOfDay GetTimeOfDayByIndex(int i)
    {
        return timeOfDays[i];
    }

    [Serializable]
    public class TimeOfDay
    {
        [SerializeField]
        private TimeOfDayType timeOfDayType;

        [SerializeField]
        private Sprite sprite;

        public float sunIntensity;

        public float moonIntensity;

        public TimeOfDayType TimeOfDayType => timeOfDayType;

        public Sprite Sprite => sprite;
    }
}
