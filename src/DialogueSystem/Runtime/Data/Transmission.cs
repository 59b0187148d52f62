using DialogueSystem.Runtime.Core;

namespace DialogueSystem.Runtime.Data
{
    /// <summary>
    /// A radio transmission: a dialogue read from the transmissions folder.
    /// </summary>
    public class Transmission : Dialogue
    {
    }
}
