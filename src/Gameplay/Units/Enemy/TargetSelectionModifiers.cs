/*
 * Asset of tunable weights for how groups score targets. The distance, attack, current-target and
 * opponent values are the ends and factors that get multiplied into an appetite, as in
 * TargetAppetiteDebugger.
 */
using GameInput;
using UnityEngine;

namespace Gameplay.Units.Enemy
{
    [CreateAssetMenu(fileName = "TargetSelectionModifiers", menuName = "SELROZO/TargetSelectionModifiers", order = 0)]
    public class TargetSelectionModifiers : ScriptableObject
    {
        /// <summary>
        /// Value is added to view range, to check if target should be chased
        /// </summary>
        [Range(1.0f, 3.0f)]
        [Tooltip("Value is added to view range, to check if target should be chased")]
        [SerializeField]
        public float ChaseRange;
        public float WallPathLengthModifer = 1.1f;
        public float MinimalDirectlyPathDistanceToCompare = 60.0f;
        public float MaximalDirectlyPathDistanceToCompare = 160.0f;
        [Range(0, 1)]
        public float HumanInAbandonViewRange = 0.3f;
        /// <summary>
        /// InAttackRange applies at zero distance and InViewRange at the view radius, with a blend
        /// in between.
        /// </summary>
        public float InAttackRange = 1.0f;
        public float InViewRange = 0.3f;
        public float Attack = 1.0f;
        public float NotAttack = 0.6f;
        public float IsCurrentTarget = 1.0f;
        public float NotCurrentTarget = 0.9f;
        /// <summary>
        /// Opponents is the opponent count at which the opponents factor reaches Appetite.
        /// </summary>
        public int Opponents = 4;
        public float Appetite = 0.8f;
        public TargetTypeAppetite[] TargetTypeAppetite;

        /// <summary>
        /// Returns the Appetite of the first entry matching the type, or 1, a neutral multiplier,
        /// when no entry matches.
        /// </summary>
        public float GetTargetTypeModifier(TargetType targetType)
        {
            foreach (TargetTypeAppetite pair in TargetTypeAppetite)
            {
                if (targetType == pair.Type) { return pair.Appetite; }
            }
            
            return 1;
        }
    }
}
