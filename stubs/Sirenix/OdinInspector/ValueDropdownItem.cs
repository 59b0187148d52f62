// Stand-in for Odin Inspector's ValueDropdownItem<T>: one dropdown entry, a label and its value.
namespace Sirenix.OdinInspector
{
    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            Text = text;
            Value = value;
        }
    }
}
