/*
 * A TileProviderConfig subtype with its own asset menu entry, adding no settings.
 */
using UnityEngine;

namespace MapOperator.Runtime.Configs.Tiles
{
    [CreateAssetMenu(menuName = "Configs/Map/DataTileProvider", fileName = "DataTileProviderConfig")]
    public class DataTileProviderConfig : TileProviderConfig
    {
    }
}
