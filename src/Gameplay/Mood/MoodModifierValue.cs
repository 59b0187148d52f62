/*
 * Id and value pair for one mood modifier. The parameterless constructor and public fields let
 * Json.NET read and write it.
 */
using System;
using Newtonsoft.Json;

namespace Gameplay.Mood
{
    [Serializable]
    public class MoodModifierValue
    {
        [JsonProperty] public string moodModifier;
        [JsonProperty] public float value;

        public MoodModifierValue()
        {
            
        }
        
        public MoodModifierValue(string modifier, float modifierValue)
        {
            moodModifier = modifier;
            value = modifierValue;
        }
    }
}
