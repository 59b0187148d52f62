/*
 * Tuning asset for wall placement: snap ranges for the start and end points, the gap kept from
 * buildings, the dot-product bound for joint angles and the minimum length of a one-piece wall.
 */
using UnityEngine;
using JutsuGamesConfig.Runtime;

namespace Gameplay.Rebuilding.Walls
{
    [CreateAssetMenu (fileName = "WallConfig", menuName = "Configs/Gameplay/WallConfig")]
    public class WallConfig : Config
    {
        [Range(0.01f, 10f)]
        public float originPointSnapRange = 4f;
        [Range(0.01f, 10f)]
        public float endPointSnapRange = 2f;
        [Min(0.01f)]
        public float offsetFromBuilding = 1f;
        [Range(0f, 1f)]
        public float maxAngel = 0.7f;
        public float minSizeOfOneWall = 3f;
    }
}
