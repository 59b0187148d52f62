/*
 * Classifies a speed against the steps 0, 1, 3 and 7. Exact steps match within a 0.001 tolerance,
 * and the ranges use plain comparisons.
 */
using UnityEngine;

namespace Controllers.Time
{
    public class TimeSpeedContainer:MonoBehaviour
    {
        public static readonly int Pause = 0;
        public static readonly int NormalSpeed = 1;
        public static readonly int MediumSpeed = 3;   
        public static readonly int FastSpeed = 7;

        /// <summary>
        /// Tests the given value; the other methods read TimeController.SpeedMultiplier.
        /// </summary>
        public static bool IsPause(float speed)
        {
            return Mathf.Abs(speed - Pause) < 0.001f;
        }
        
        public static bool IsCurrentSpeedNormal()
        {
            return Mathf.Abs(TimeController.SpeedMultiplier - NormalSpeed) < 0.001f;
        }
        
        public static bool IsCurrentSpeedMedium()
        {
            return Mathf.Abs(TimeController.SpeedMultiplier - MediumSpeed) < 0.001f;
        }
        
        public static bool IsCurrentSpeedFast()
        {
            return Mathf.Abs(TimeController.SpeedMultiplier - FastSpeed) < 0.001f;
        }
        
        /// <summary>
        /// The upper bound is inclusive, so exactly 3 also passes IsCurrentSpeedMedium; exactly 1
        /// does not count here.
        /// </summary>
        public static bool IsCurrentSpeedBetweenNormalAndMedium()
        {
            return TimeController.SpeedMultiplier > NormalSpeed && TimeController.SpeedMultiplier <= MediumSpeed;
        }
        
        public static bool IsCurrentSpeedFastOrMore()
        {
            return TimeController.SpeedMultiplier >= FastSpeed;
        }
        
    }
}
