/*
 * Editor-created config asset holding navigation tuning: path drawing, a speed modifier limited to
 * 1–100, a vertical line offset and a repath rate.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Units.Movements
{
    [CreateAssetMenu(fileName = "MovementConfig", menuName = "Configs/Navigation/Movement")]
    public class MovementConfig : Config
    {
        public bool alwaysDrawPath;
        [Range(1f, 100f)]
        public float speedModifier = 1f;
        public float verticalLineOffset = 1f;
        public float repathRate = 0.5f;
    }
}
