/*
 * A GraphicTileConfig subtype with its own asset menu entry, adding no settings.
 */
using UnityEngine;

namespace MapOperator.Runtime.Configs.Tiles
{
    [CreateAssetMenu(menuName = "Configs/Map/GameOpsGraphicTile", fileName = "GameOpsGraphicTileConfig")]
    public class GameOpsGraphicTileConfig : GraphicTileConfig
    {
    }
}
