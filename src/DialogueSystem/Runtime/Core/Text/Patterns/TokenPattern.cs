namespace DialogueSystem.Runtime.Core.Text.Patterns
{
    /// <summary>
    /// Replaces a fixed token, such as [[CITY]], with a value that can change.
    /// </summary>
    public class TokenPattern : IPattern
    {
        private readonly string _token;

        public TokenPattern(string token, string value = "")
        {
            _token = token;
            Value = value;
        }

        public string Value { get; set; }

        public string Replace(string input)
        {
            return input.Replace(_token, Value ?? string.Empty);
        }
    }
}
