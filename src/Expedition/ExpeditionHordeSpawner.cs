/*
 * Spawns enemy hordes onto expedition tiles when a squad enters one, listening to the static tile
 * event from Awake to OnDestroy. A spawn needs the config to allow it for the tile's building
 * count, no player enemies inside, and enough game time since the tile's last horde; it then
 * creates a virtual group, teleports it to the tile pivot and notifies the tile.
 */
using Controllers.Time;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Expedition
{
    [UsedImplicitly]
    public class ExpeditionHordeSpawner : MonoBehaviour
    {
        [Inject] private ExpeditionConfig _expeditionConfig;
        [Inject] private VirtualGroupsController _virtualGroupsController;
        [Inject] private GroupsConfig _groupsConfig;
        /// <summary>
        /// Threshold compared against the elapsed time after ConvertGtsToGth.
        /// </summary>
        private const float TimeToNextSpawnInGts = 24f;

        private void Awake()
        {
            ExpeditionTilerTile.OnSquadEnterExpeditionTile += OnSquadEnterTile;
        }

        private void OnDestroy()
        {
            ExpeditionTilerTile.OnSquadEnterExpeditionTile -= OnSquadEnterTile;
        }

        private void OnSquadEnterTile(ExpeditionTilerTile tile)
        {
            if (_expeditionConfig.SpawnHorde(tile.Stats.buildings.count)
                && !tile.ArePlayerEnemiesInside(false) 
                && TimeToNextSpawnElapsed(tile))
            {
                Spawn(tile);
            }
        }

        private void Spawn(ExpeditionTilerTile tile)
        {
            var draft = _groupsConfig.GetDraftByName(_expeditionConfig.GetRandomEnemy());
            
            var virtualEnemyGroup = _virtualGroupsController.Create(draft, _expeditionConfig.GetRandomHordeMembersCount());
            virtualEnemyGroup.Movement.Teleport(tile.Pivot);

            // Hidden groups are revealed only when a player character is already on the tile.
            if (tile.ArePlayerCharacterInside())
            {
                tile.ShowHiddenGroups();
            }
            
            tile.OnSpawnHordeInside();
        }

        private bool TimeToNextSpawnElapsed(ExpeditionTilerTile tile)
        {
            // A LastSpawnedHordeTime of zero counts as never spawned, so the first entry passes.
            return tile.LastSpawnedHordeTime == 0f ||
                   TimeController.ConvertGtsToGth(TimeController.GameplayTime - tile.LastSpawnedHordeTime) > TimeToNextSpawnInGts;
        }
    }
}
