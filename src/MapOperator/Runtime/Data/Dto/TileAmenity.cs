/*
 * A type name with a count; TileStats uses it for amenities and roads.
 */
using System;

namespace MapOperator.Runtime.Data.Dto
{
    [Serializable]
    public class TileAmenity
    {
        public string type;
        public int count;
    }
}
