using System;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// The kind of a roof element, such as "Chimmney".
    /// </summary>
    [Serializable]
    public class RoofElementDraft
    {
        public string Type;
    }
}
