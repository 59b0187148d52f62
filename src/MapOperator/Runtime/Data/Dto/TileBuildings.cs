/*
 * A tile's building count with its summed area and volume.
 */
using System;

namespace MapOperator.Runtime.Data.Dto
{
    [Serializable]
    public class TileBuildings
    {
        public int count;
        public float totalArea;
        public float totalVolume;
    }
}
