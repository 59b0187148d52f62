/*
 * Classifies a tile from its statistics, checking water coverage before building count, so a tile
 * that is mostly water is Water or Coast whatever its buildings.
 */
using MapOperator.Runtime.Data.Dto;

namespace Expedition
{
    public class ExpeditionTileType : UnityEngine.MonoBehaviour
    {
        public enum TileAreaType
        {
            Village,
            Town,
            City,
            Mountain,
            Forest,
            Coast,
            Water
        }

        private const string TileStatsWaterLandusageName = "water_geometry";
        private const float MinCoastAreaWaterPercent = 0.8f;
        private const float MinWaterAreaWaterPercent = 0.99f;
        private const int MaxVillageBuildings = 40;
        private const int MaxTownBuildings = 70;
        
        /// <summary>
        /// Water area of 0.99 or more gives Water, and 0.8 or more gives Coast. Otherwise 1 to 40
        /// buildings give Village, 41 to 70 Town, more than 70 City, and none Forest. Water 0.85
        /// with 50 buildings is Coast; water 0.5 with 50 is Town. Mountain is never returned here.
        /// </summary>
        public static TileAreaType GetAreaType(TileStats stats)
        {
            var waterLandusage = stats.landusages.Find(p => p.type == TileStatsWaterLandusageName);
            if (waterLandusage != null)
            {
                if (waterLandusage.area >= MinWaterAreaWaterPercent)
                {
                    return TileAreaType.Water;
                }
                if (waterLandusage.area >= MinCoastAreaWaterPercent)
                {
                    return TileAreaType.Coast;
                }
            }
            if (stats.buildings.count > 0)
            {
                var count = stats.buildings.count;
                if (count <= MaxVillageBuildings)
                    return TileAreaType.Village;
                if (count <= MaxTownBuildings)
                    return TileAreaType.Town;
                
                return TileAreaType.City;
            }
            return TileAreaType.Forest;
        }
    }
}
