using System.Collections.Generic;
using Random = Unity.Mathematics.Random;

namespace MapOperator.Runtime.Data.ConvertedData.Interfaces
{
    /// <summary>
    /// Converted data of an OSM object: its id, tags and a random sequence of its own.
    /// </summary>
    public interface IOsmData
    {
        long Id { get; }
        long OsmId { get; }
        Dictionary<string, string> Tags { get; }

        Random GetRandom();
    }
}
