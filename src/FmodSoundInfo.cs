/*
 * Describes one preloaded dialogue sound: its table key, its length in seconds, the parent FMOD
 * sound and the subsound index to play.
 */
using FMOD;

public struct FmodSoundInfo
{
    public string Id {get; private set;}
    public float Duration { get; private set; }
    public Sound Sound { get; private set; }
    public int SubSoundIndex { get; private set; }

    public FmodSoundInfo(string id, float duration, Sound sound, int subSoundIndex)
    {
        // Assigning default first lets the constructor call the instance setters, because a
        // struct's auto-properties must be definitely assigned before its methods can run.
        this = default;
        SetId(id);
        SetDuration(duration);
        SetSound(sound, subSoundIndex);
    }

    public void SetId(string id)
    {
        Id = id;
    }

    public void SetSound(Sound dialogueSound, int subSoundIndex)
    {
        Sound = dialogueSound;
        SubSoundIndex = subSoundIndex;
    }

    public void SetDuration(float time)
    {
        Duration = time;
    }
}
