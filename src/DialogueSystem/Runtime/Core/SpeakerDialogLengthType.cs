namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// Length class of a spoken line, used to pick a mumble sound of fitting length.
    /// </summary>
    public enum SpeakerDialogLengthType
    {
        Short,
        Medium,
        Long
    }
}
