/*
 * Keeps per-tile building statistics for the expedition grid: building count, buildings left to
 * scavenge, resources found and buildings scavenged. Load must run after the BuildingsController
 * holds its buildings. It builds a MapSize by MapSize tile table from the map origin, seeds the
 * counts from those buildings and subscribes to each building's scavenge event and to Building's
 * static destroy and resource-found events. The table is static, so the static totals read
 * whatever the latest Load built. Dispose clears the table and drops the static subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Expedition;
using Gameplay.Buildings;
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;
using Zenject;
using Building = Gameplay.Buildings.Building;

namespace Controllers
{
    public class BuildingsStats : IDisposable
    {
        public Action<GoogleGeoTileCoordinate> OnScavengeAllBuildingsInTile;
        
        /// <summary>
        /// Stays null until Load runs, so the static totals below throw if they are read before
        /// then.
        /// </summary>
        private static Dictionary<GoogleGeoTileCoordinate, TileData> _tilesData;

        public static int BuildingsCount => _tilesData.Values.Sum(p => p.BuildingsCount);

        public static float FoundedResources => _tilesData.Values.Sum(p => p.FoundedResources);

        public static int BuildingsToScavengeCount => _tilesData.Values.Sum(p => p.BuildingsToScavengeCount);

        [Inject] private BuildingsController _buildingsController;

        /// <summary>
        /// Tiles outside the grid report false instead of throwing.
        /// </summary>
        public bool TileHaveBuildingsToScavenge(GoogleGeoTileCoordinate tile) =>
            _tilesData.ContainsKey(tile) && _tilesData[tile].BuildingsToScavengeCount > 0;

        public void Dispose()
        {
            _tilesData?.Clear();
            
            Building.OnDestroyAction -= OnBuildingDestroyed;
            Building.OnResourceFoundInBuilding -= OnResourceFoundInBuilding;
        }

        public void Load()
        {
            LoadTiles();
            LoadBuildings();
        }

        private void LoadTiles()
        {
            _tilesData = new Dictionary<GoogleGeoTileCoordinate, TileData>(ExpeditionGrid.MapSize *
                                                                                ExpeditionGrid.MapSize);

            for (int i = 0; i < ExpeditionGrid.MapSize; i++)
            {
                for (int j = 0; j < ExpeditionGrid.MapSize; j++)
                {
                    // Tiles grow in x and shrink in y from the map origin. Example: MapSize 2 at
                    // tile (10, 20) gives (10, 20), (10, 19), (11, 20) and (11, 19).
                    GoogleGeoTileCoordinate tile = new GoogleGeoTileCoordinate(
                        MapEssentials.Map.Coordinate.Tx + i,
                        MapEssentials.Map.Coordinate.Ty - j,
                        MapEssentials.Map.Coordinate.Zoom);

                    _tilesData.Add(tile, new TileData());
                }
            }
        }
        
        private void LoadBuildings()
        {
            foreach (Building building in _buildingsController.Buildings)
            {
                // The indexer throws if a building's tile lies outside the loaded grid.
                _tilesData[building.TileCoordinate].BuildingsCount++;

                if (building.HasPoiIcons)
                {
                    _tilesData[building.TileCoordinate].BuildingsToScavengeCount++;
                }
                
                // Each building's subscription is removed by OnBuildingScavenged after its first
                // scavenge.
                building.OnScavenged += OnBuildingScavenged;
            }

            Building.OnDestroyAction += OnBuildingDestroyed;
            Building.OnResourceFoundInBuilding += OnResourceFoundInBuilding;
        }

        private void OnResourceFoundInBuilding(Building building, Gameplay.GameResources.ResourceCrate resourceCrate)
        {
            _tilesData[building.TileCoordinate].FoundedResources += resourceCrate.Quantity;
        }

        /// <summary>
        /// A destroyed building still showing POI icons also leaves the to-scavenge count.
        /// </summary>
        private void OnBuildingDestroyed(Building building)
        {
            if (building.HasPoiIcons)
            {
                _tilesData[building.TileCoordinate].BuildingsToScavengeCount--;
            }
            
            _tilesData[building.TileCoordinate].BuildingsCount--;
        }

        private void OnBuildingScavenged(Gameplay.Core.IScavengable scavengable)
        {
            Building building = scavengable as Building;

            _tilesData[building.TileCoordinate].BuildingsToScavengeCount--;
            _tilesData[building.TileCoordinate].ScavengedBuildingsCount++;

            // The tile event fires only when the count reaches exactly zero through this scavenge.
            if (_tilesData[building.TileCoordinate].BuildingsToScavengeCount == 0)
            {
                OnScavengeAllBuildingsInTile?.Invoke(building.TileCoordinate);
            }

            building.OnScavenged -= OnBuildingScavenged;
        }
    }

    public class TileData
    {
        public int BuildingsCount;
        public int BuildingsToScavengeCount;
        public float FoundedResources;
        public int ScavengedBuildingsCount;
    }
}
