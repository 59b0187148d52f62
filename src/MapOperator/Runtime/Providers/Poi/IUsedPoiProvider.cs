using MapOperator.Runtime.Data;

namespace MapOperator.Runtime.Providers.Poi
{
    /// <summary>
    /// The points of interest the game uses: the group a tag belongs to, or null.
    /// </summary>
    public interface IUsedPoiProvider
    {
        PoiGroup Get(OsmTag osmTag);
    }
}
