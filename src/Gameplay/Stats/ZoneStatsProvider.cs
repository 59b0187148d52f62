/*
 * Builds a ZoneStats snapshot on demand from counts held by the building, citizen, gate, tower and
 * wall controllers, which Zenject injects into private fields.
 */
using Controllers;
using Controllers.CharacterLogic;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using JetBrains.Annotations;
using Zenject;
using Wall = Gameplay.Rebuilding.Walls.Wall;

// ReSharper disable InconsistentNaming
namespace Gameplay.Stats
{
    [UsedImplicitly]
    public class ZoneStatsProvider
    {
        [Inject]
        private BuildingsController _buildingsController;
        [Inject]
        private CitizensController _citizensController;
        [Inject]
        private GatesController _gatesController;
        [Inject]
        private TowersController _towersController;
        [Inject]
        private WallsController _wallsController;
        
        /// <summary>
        /// Each call reads current counts; only adapted buildings are counted, and ResourcesCount
        /// stays at zero because it is not assigned.
        /// </summary>
        public ZoneStats Get() => new ZoneStats
        {
            WallCount = _wallsController.Walls.Count,
            BuildingCount = _buildingsController.AdaptedBuildings.Count,
            CitizensCount = _citizensController.Citizens.Count,
            GateCount = _gatesController.Gates.Count,
            TowerCount = _towersController.Towers.Count,
        };
    }
}
