namespace DialogueSystem.Runtime.Core.Text.Patterns
{
    /// <summary>
    /// Replaces the tokens it knows in a line's text.
    /// </summary>
    public interface IPattern
    {
        string Replace(string input);
    }
}
