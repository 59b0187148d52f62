using System;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// A land use type and the fraction of the tile it covers (0..1).
    /// </summary>
    [Serializable]
    public class TileLandusage
    {
        public string type;
        public float area;
    }
}
