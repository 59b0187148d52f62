// Stand-in for Unity's TextAsset: a named piece of text.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
