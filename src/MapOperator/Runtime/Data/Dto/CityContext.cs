using System;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// A region around a found place (country, state...), with its short code such as "cn".
    /// </summary>
    [Serializable]
    public class CityContext
    {
        public string id;
        public string text;
        public string short_code;
    }
}
