namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// The kinds of NPC voice a radio message can use; the name is the speaker id of the voice.
    /// </summary>
    public enum NpcSpeakerType
    {
        Default,
        Citizen,
        Squad,
        Guard,
        Survivor,
        Scientist
    }
}
