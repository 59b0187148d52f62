/*
 * Tracks leader groups of the same fraction that the collision detector currently sees, and turns
 * the leader buff on for this group's characters when the first one appears and off when the last
 * one leaves. The constructor switches the buff off first, so a new group starts without it.
 */
namespace Gameplay.CollisionDetections.Reactions
{
    using System.Collections.Generic;
    using Gameplay.Units;
    using JetBrains.Annotations;

    [UsedImplicitly]
    public class NpcReactBehavior : CollisionReactBehaviour
    {
        /// <summary>
        /// Buff changes happen only when this set's count goes from 0 to 1 or from 1 to 0. A second
        /// visible leader, or losing one of two, changes nothing.
        /// </summary>
        private readonly HashSet<Group> _visibleLeaders = new HashSet<Group>();
        
        public NpcReactBehavior(Group group,  CollisionDetector collisionDetector) : base(group, collisionDetector)
        {
            SetLeaderBuffState(false);
        }

        protected override void OnObjectDetected(global::Core.ExtendedMonoBehavior obj)
        {
            if (obj is not Group leader) return;
            if (!leader.Draft.FractionLeader) return;
            
            // Add returns false for a leader already in the set, so a repeated detection does not
            // re-apply the buff.
            if (leader.Draft.Fraction == Group.Fraction && leader != Group && _visibleLeaders.Add(leader) && _visibleLeaders.Count == 1)
            {
                SetLeaderBuffState(true);
            }
        }

        protected override void OnObjectUndetected(global::Core.ExtendedMonoBehavior obj)
        {
            if (obj is not Group leader) return;

            if (_visibleLeaders.Remove(leader) && _visibleLeaders.Count == 0)
            {
                SetLeaderBuffState(false);
            }
        }

        private void SetLeaderBuffState(bool state)
        {
            // Groups that are leaders themselves never gain or lose the buff, including the false
            // set from the constructor.
            if (Group.Draft.FractionLeader) return;

            Group.HasLeader = state;

            for (int i = 0; i < Group.Characters.Count; i++)
            {
                Group.Characters[i].SetLeaderBuffState(state);
            }
        }

        protected override void OnGroupCollide(Group group)
        {
            
        }
    }
}
