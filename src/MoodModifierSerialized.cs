/*
 * Copies one mood modifier's id, duration, remaining time, initial and current values, and
 * description into JSON fields.
 */
using Gameplay.Mood;
using Newtonsoft.Json;

public class MoodModifierSerialized
{
    [JsonProperty] public string moodModifierID { get; private set; }

    [JsonProperty] public float DurationTime { get; private set; }

    [JsonProperty] public float RemainingTime { get; private set; }
    [JsonProperty] public float InitialModifierValue { get; private set; }
    [JsonProperty] public float ModifierValue { get; private set; }

    [JsonProperty] public string ModifierDescription { get; private set; }

    public MoodModifierSerialized(MoodModifier modifier)
    {
        // A null modifier produces an entry with a null id, a null description and all numbers at
        // 0, instead of throwing.
        if (modifier == null)
        {
            return;
        }

        moodModifierID = modifier.MoodModifierId;
        DurationTime = modifier.DurationTime;
        RemainingTime = modifier.RemainingTime;
        InitialModifierValue = modifier.InitialModifierValue;
        ModifierValue = modifier.ModifierValue;
        ModifierDescription = modifier.ModifierDescription; 
    }
}
