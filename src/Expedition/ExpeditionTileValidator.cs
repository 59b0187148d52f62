/*
 * Classifies a map tile from its statistics and marks the matching path node. A large enough water
 * landusage share makes the tile Water or Coast; otherwise the building count makes it Village,
 * Town or City, and a tile with neither is Forest. Walkability is decided separately, from the
 * same water share against a 0.9 ceiling.
 */
using Expedition.Pathfinding;
using MapOperator.Runtime.Data.Dto;
using UnityEngine;

namespace Expedition
{
    public class ExpeditionTileValidator : MonoBehaviour
    {
        #region Classes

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

        #endregion

        #region Consts
        private const string TileStatsWaterLandusageName = "water_geometry";
        private const float MinCoastAreaWaterPercent = 0.8f;
        private const float MinWaterAreaWaterPercent = 0.99f;
        private const int MaxVillageBuildings = 40;
        private const int MaxTownBuildings = 70;

        private const float MaxTileWaterPercentToWalkable = 0.9f;
        #endregion

        #region Public methods

        public void Validate(ExpeditionTilePathNode tilePathNode, TileStats stats)
        {
            TileLandusage waterArea = stats.landusages.Find(p => p.type == TileStatsWaterLandusageName);
            // A tile with no water entry is walkable; one with a water share of 0.95 is not,
            // though it still counts as Coast.
            tilePathNode.Validate(GetAreaType(stats), waterArea == null || waterArea.area <= MaxTileWaterPercentToWalkable);
        }

        #endregion

        #region Private methods

        private TileAreaType GetAreaType(TileStats stats)
        {
            TileLandusage waterArea = stats.landusages.Find(p => p.type == TileStatsWaterLandusageName);
            if (waterArea != null)
            {
                if (waterArea.area >= MinWaterAreaWaterPercent)
                    return TileAreaType.Water;

                // Thresholds are checked from highest down, so 0.99 or more is Water and 0.8 up to
                // below 0.99 is Coast; below 0.8 the water entry plays no part in the type.
                if (waterArea.area >= MinCoastAreaWaterPercent)
                    return TileAreaType.Coast;
            }

            if (stats.buildings.count > 0)
            {
                var amount = stats.buildings.count;
                // Example: 40 buildings is Village, 41 to 70 is Town, and 71 or more is City.
                if (amount <= MaxVillageBuildings)
                    return TileAreaType.Village;

                if (amount <= MaxTownBuildings)
                    return TileAreaType.Town;

                return TileAreaType.City;
            }

            return TileAreaType.Forest;
        }

        #endregion
    }
}
