/*
 * Recomputes each frame how attractive Target is to Group, using the group draft's
 * TargetSelectionModifiers. Every factor is exposed as a public field for inspection.
 */
using Gameplay.Units.Interfaces;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Enemy
{
    public class TargetAppetiteDebugger : MonoBehaviour
    {
        public Group Group;
        public GameObject Target;
        
        public float TargetModifier;
        public float DistanceToTarget;
        public float DistanceModifer;
        public float DangerousModifer;       
        public float CurrentTargetModifer;
        public float OpponentsModifer;
        public float Appetite;

        private void Update()
        {
            if (Target == null)
            {
                return;
            }
            
            UpdateAppetite(Target.GetComponent<ITargetable>());
        }

        private bool ValidateTarget()
        {
            if(Target == null) return false;
            
          return Target.GetComponent<ITargetable>() != null;
        }
        
        public void UpdateAppetite(ITargetable target)
        {
            if (Group == null) { return; }
            if (target == null) { return; }
            if (target.TargetType == TargetType.None) { return; }
            
            TargetSelectionModifiers modifiers = Group.Draft.TargetSelectionModifiers;
            TargetModifier = modifiers.GetTargetTypeModifier(target.TargetType);
            DistanceToTarget = (Group.Position - target.Position).sqrMagnitude;
            // Squared distance over squared view radius gives the blend value, and Lerp clamps it
            // to 0–1. With radius 10 and distance 5, the value is 25/100 = 0.25, so with defaults
            // 1 and 0.3 the factor is 0.825. Anything at or past the radius gets InViewRange.
            DistanceModifer = Mathf.Lerp(modifiers.InAttackRange, modifiers.InViewRange,
                DistanceToTarget / (Group.CollisionDetector.Radius * Group.CollisionDetector.Radius));
            DangerousModifer = target is IGroupEnemy enemy && enemy.IsAttacking(Group) ?
                modifiers.Attack :
                modifiers.NotAttack;
            var isCurrentTarget = Group.TargetHandler.Target == target;
            CurrentTargetModifer = isCurrentTarget ?
                modifiers.IsCurrentTarget :
                modifiers.NotCurrentTarget;
            // The float cast avoids integer division. With defaults 4 and 0.8, two opponents give
            // 0.9, and four or more give 0.8.
            OpponentsModifer = Mathf.Lerp(1, modifiers.Appetite,
                (float) target.OpponentNumber / modifiers.Opponents);
            // The group's own current target is not penalized for its opponents.
            if (isCurrentTarget) OpponentsModifer = 1;
            
            Appetite = TargetModifier * DistanceModifer * DangerousModifer * OpponentsModifer * CurrentTargetModifer;
        }
    }
}
