/*
 * Serializable weather condition checked against a new weather state. Boolean factors compare the
 * super moon or mega storm flag with the stored value. Numeric factors pass the configured
 * threshold, the comparison sign and the matching weather field to EventDraft.CheckNumericValue,
 * which decides the match.
 */
using System;
using EventsSystem;
using EventsSystem.Conditions;
using JetBrains.Annotations;
using MapEssentials;
using Newtonsoft.Json;
using UnityEngine;
using ConditionsType = EventsSystem.Conditions.ConditionsType;


[Serializable]
public struct WeatherTriggerDetails
{
    /// <summary>
    /// Member order sets the serialized integer of each factor, so reordering changes what saved
    /// data means.
    /// </summary>
    private enum WeatherTypeFactor
    {
        IsSuperMoon,
        IsSuperStorm,
        Clouds,
        Temperature,
        Precipitation,
        WindDirection,
        WindStrength,
    }

    [JsonProperty] [SerializeField] private WeatherTypeFactor weatherTypeFactor;
    [JsonProperty] [SerializeField] private bool value;
    [JsonProperty] [SerializeField] private ConditionsType.NumericalCondition numericalCondition;
    [JsonProperty] [SerializeField] public Vector2Int weatherRange;

    /// <summary>
    /// Covers the five numeric factors, while RelateToBooleanValue covers the two flag factors.
    /// </summary>
    private bool RelatedToNumericalValue => weatherTypeFactor is WeatherTypeFactor.Clouds or
        WeatherTypeFactor.Temperature or WeatherTypeFactor.Precipitation or WeatherTypeFactor.WindDirection
        or WeatherTypeFactor.WindStrength;

    private bool RelateToBooleanValue => weatherTypeFactor == WeatherTypeFactor.IsSuperMoon ||
                                         weatherTypeFactor == WeatherTypeFactor.IsSuperStorm;


    /// <summary>
    /// A factor value with no matching arm falls to the default and returns false. For a numeric
    /// factor, only the field named by the factor is read. For example, Temperature compares only
    /// the state's temperature with the stored threshold.
    /// </summary>
    public bool CanInvoke(Controllers.Weather.WeatherState newWeatherState)
    {
        return weatherTypeFactor switch
        {
            WeatherTypeFactor.IsSuperMoon => newWeatherState.IsSuperMoon() == value,
            WeatherTypeFactor.IsSuperStorm => newWeatherState.IsMegaStorm() == value,
            WeatherTypeFactor.Clouds => EventDraft.CheckNumericValue(numericalCondition.numericValue,
                numericalCondition.mathSign, newWeatherState.clouds),
            WeatherTypeFactor.Temperature => EventDraft.CheckNumericValue(numericalCondition.numericValue,
                numericalCondition.mathSign, newWeatherState.temperature),
            WeatherTypeFactor.Precipitation => EventDraft.CheckNumericValue(numericalCondition.numericValue,
                numericalCondition.mathSign, newWeatherState.precipitation),
            WeatherTypeFactor.WindDirection => EventDraft.CheckNumericValue(numericalCondition.numericValue,
                numericalCondition.mathSign, newWeatherState.windDirection),
            WeatherTypeFactor.WindStrength => EventDraft.CheckNumericValue(numericalCondition.numericValue,
                numericalCondition.mathSign, newWeatherState.windStrength),
            _ => false
        };
    }
}
