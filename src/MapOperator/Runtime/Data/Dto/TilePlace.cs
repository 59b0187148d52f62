/*
 * A named place on a tile with its type, listed in TileStats.
 */
using System;

namespace MapOperator.Runtime.Data.Dto
{
    [Serializable]
    public class TilePlace
    {
        public string name;
        public string type;
    }
}
