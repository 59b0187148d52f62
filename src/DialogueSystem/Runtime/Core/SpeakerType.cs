namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// Who speaks a line: Main is the player; a speaker id naming no other value is an NPC.
    /// </summary>
    public enum SpeakerType
    {
        Main,
        NPC,
        Dispatcher,
        Officer,
        Communicator
    }
}
