/*
 * Asset holding the prefabs, spawn point settings and spawn data for groups. It also provides the
 * formulas that turn a tile's building count into how many spawn points the tile gets at start and
 * must keep at least at each nightfall.
 */
using System.Collections.Generic;
using Gameplay.Units.Swarms;
using Gameplay.Units.Virtual;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Units.Spawning
{
    [CreateAssetMenu(menuName = "Selrozo/SpawnPoint/Config", fileName = "GroupSpawningConfig")]
    public class GroupSpawningConfig : Config
    {
        public VirtualGroup        VirtualGroupPrefab;
        public Swarm               SwarmPrefab;
        public GroupSpawnPoint     Prefab;
        public GroupSpawnPoint.Settings SpawnPointSettings;

        public GroupSpawnData[] GroupSpawnData;

        public      float StaringAmount = 0.01f;
        public float StartingMinAmount = 1;
        public float StartingMaxAmount = 7;

        /// <summary>
        /// Example: 250 buildings at 0.01 give 2.5, rounded up to 3. With the defaults, small tiles
        /// get at least 1 point and large ones at most 7.
        /// </summary>
        public int GetStartingSpawnPointsAmount(int buildingsCountInTile)
        {
            return Mathf.CeilToInt(Mathf.Clamp(buildingsCountInTile * StaringAmount, StartingMinAmount, StartingMaxAmount));
        }
        
        /// <summary>
        /// Half the starting amount rounded up, never below StartingMinAmount: 7 gives 4, and 3
        /// gives 2.
        /// </summary>
        public int GetMinSpawnPointsPerTile(int startingSpawnPointsAmount)
        {
            return Mathf.CeilToInt(Mathf.Max(startingSpawnPointsAmount * 0.5f, StartingMinAmount));
        }

        /// <summary>
        /// Yields the asset names of the set entries, skipping empty or missing ones.
        /// </summary>
        public IEnumerable<string> GetSpawnDataId()
        {
            foreach (var data in GroupSpawnData)
            {
                if (data)
                    yield return data.name;
            }
        }
    }
}
