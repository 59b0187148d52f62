/*
 * Save data for the swarm spawner: the live swarms, losses delta, aggro points and the previous
 * zone stats.
 */
using System;
using Gameplay.Stats;
using Gameplay.Units.Swarms;

namespace Gameplay.Units.Spawning
{
    [Serializable]
    public class SwarmSpawnerSerialized
    {
        public Swarm.SerializedInfo[] Swarms;
        public float              LossesDelta;
        public float              AgroPoints;
        public ZoneStats          PreviousZoneStats;
    }
}
