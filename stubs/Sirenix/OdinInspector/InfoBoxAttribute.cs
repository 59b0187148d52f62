// Stand-in for Odin Inspector's InfoBoxAttribute: an editor message box above a field; it only holds the message.
using System;

namespace Sirenix.OdinInspector
{
    public class InfoBoxAttribute : Attribute
    {
        public string Message;

        public InfoBoxAttribute(string message)
        {
            Message = message;
        }
    }
}
