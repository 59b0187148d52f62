/*
 * Records the mood value, the elapsed time and one serialized entry per mood modifier, in the
 * controller's order.
 */
using Gameplay.Mood;
using Newtonsoft.Json;
using Serialization; 
using System.Collections.Generic;

public class MoodControllerSerialized : ISerializedObjectInfo<MoodController>
{
    [JsonProperty] public float CurrentMood { get; private set; }
    [JsonProperty] public float ElapsedTime { get; private set; }
     
    [JsonProperty] public List<MoodModifierSerialized> MoodModifiers { get; private set; } 
    private MoodController _moodController;

    public void Serialize(MoodController moodController)
    {
        _moodController = moodController;
        CurrentMood = MoodController.CurrentMood;
        ElapsedTime = moodController.ElapsedTime;

        // The list is presized to the modifier count and rebuilt on each call, so a controller
        // with no modifiers saves an empty list.
        MoodModifiers = new (moodController.MoodModifiers.Count);

        for (var i = 0; i < moodController.MoodModifiers.Count; i++)
        {
            MoodModifiers.Add(new MoodModifierSerialized(moodController.MoodModifiers[i]));
        }
    }
}
