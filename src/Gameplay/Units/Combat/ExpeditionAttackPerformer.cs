/*
 * Runs a group's virtual attack against its current target, but only while the group is on the
 * expedition grid, has a group as its target and, for a concrete Group, has no pending order. The
 * fight timer lives here between calls and is passed by reference so PerformVirtualAttack can
 * advance it.
 */
using Controllers.Time;
using Expedition;
using Gameplay.Units.Interfaces;
using UnityEngine;

namespace Gameplay.Units.Combat
{
    public class ExpeditionAttackPerformer
    {
        private readonly IGroup _group;

        private float _fightTime;
        
        public ExpeditionAttackPerformer(IGroup group)
        {
            _group = group;
        }
        
        public void PerformAttack()
        {
            if (!ExpeditionGrid.IsOnExpedition(_group.Position))
                return;

            if(_group is Group group && !group.OrdersHandlers.HasNoOrder())
                return;
            
            if(!_group.TargetHandler.HasTarget())
                return;
            
            if(_group.TargetHandler.Target is IGroup targetGroup)
                _group.PerformVirtualAttack(targetGroup, false, ref _fightTime);
        }
    }
}
