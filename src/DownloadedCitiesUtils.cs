/*
 * Builds the file paths of the zoom-15 data tiles in a 3x3 block around a tile, under both the
 * Maps and EditedTiles folders of Unity's persistent data path.
 */
using System.Collections.Generic;
using UnityEngine;

public class DownloadedCitiesUtils
{
    private static string GetDataTileFileName(int x, int y)
    {
        return "dataTile_tx_" + x + "-ty_" + y + "-zoom_15.data";
    }

    private static string GetMapsPath()
    {
        return Application.persistentDataPath + "/Maps/";
    }

    private static string GetEditedTilesPath()
    {
        return Application.persistentDataPath + "/EditedTiles/";
    }

    public static IEnumerable<string> GetAllDataTilePaths(int x, int y)
    {
        int mapSize = 3;
        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                // mapSize / 2 is 1, so x runs from x-1 to x+1 and y runs from y+1 down to y-1. For
                // (10, 20) the first tile is (9, 21). Each tile gives a Maps path and then an
                // EditedTiles path, 18 paths in all.
                yield return GetMapsPath() + GetDataTileFileName(x - mapSize / 2 + i, y + mapSize / 2 - j);
                yield return GetEditedTilesPath() + GetDataTileFileName(x - mapSize / 2 + i, y + mapSize / 2 - j);
            }
        }
    }
}
