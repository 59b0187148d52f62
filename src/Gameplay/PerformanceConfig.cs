/*
 * Editable config asset holding two float interval values, each defaulting to 0.1, for other code
 * to read.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Performance", fileName = "PerformanceConfig", order = 0)]
    public class PerformanceConfig : Config
    {
        public float howOffenCheckBuildingDetect = 0.1f;
        public float howOffenSetTargetGrapResorces = 0.1f;
    }
}
