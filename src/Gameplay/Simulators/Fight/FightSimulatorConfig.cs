/*
 * Unity asset setting fight limits: how many workers may join one fight, and the ceiling for
 * accumulated fight time.
 */
using UnityEngine;
using UnityEngine.Serialization;
using JutsuGamesConfig.Runtime;

namespace Gameplay.Simulators.Fight
{
    [CreateAssetMenu(menuName = "Configs/Simulators/Fight", fileName = "FightSimulatorConfig", order = 0)]
    public class FightSimulatorConfig : Config
    {
        [FormerlySerializedAs("MaxMembersFighting")]
        public int MaxWorkersFighting = 10;
        public float MaxFightTime = 20f;
    }
}
