/*
 * Holds the JSON-serialized filter for a character HP loss trigger: the fraction and loss reason
 * to match, plus two numeric conditions, each paired with a bool flag.
 */
using System;
using Gameplay.Units;
using Gameplay.Units.Characters;
using EventsSystem.Conditions.ConditionsType;
using Newtonsoft.Json;

[Serializable]
public struct CharacterHpLossTriggerDetails
{
    [JsonProperty] public Fraction groupFraction;
    [JsonProperty] public SubtractionHpReason subtractionReason;
    [JsonProperty] public bool checkHpState;
    [JsonProperty] public NumericalCondition hpStateCondition;
    [JsonProperty] public bool checkValue;
    [JsonProperty] public NumericalCondition changeValueCondition;
}
