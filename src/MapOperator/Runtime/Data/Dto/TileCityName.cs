using System;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// The name of a city in one language.
    /// </summary>
    [Serializable]
    public class TileCityName
    {
        public string lang;
        public string name;
    }
}
