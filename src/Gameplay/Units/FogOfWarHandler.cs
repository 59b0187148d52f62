/*
 * Tracks how many fog-of-war observers currently see a group, showing the group when the first
 * observer arrives and hiding it when none remain. Detection can be switched off, which forces the
 * group visible while the count keeps changing.
 */
using Gameplay.FogOfWar;
using Gameplay.Units.Interfaces;
using UnityEngine;

namespace Gameplay.Units
{
    public class FogOfWarHandler
    {
        private readonly IGroup _group;
        private int _observersCount;
        private bool _fogOfWarDetectionEnable = true;

        public int ObserversCount => _observersCount;
        
        public FogOfWarHandler(IGroup group)
        {
            _group = group;
        }

        public void GetOutOfFog(FogOfWarBehavior observer)
        {
            _observersCount++;
            if (!_fogOfWarDetectionEnable)
            {
                return;
            }

            // Shows only on the 0 to 1 transition, and not while every character is inside an
            // enterable.
            if (_observersCount == 1 && !_group.AreAllCharactersInEnterable())
            {
                _group.Show();
            }
        }

        public void HideInFog(FogOfWarBehavior observer)
        {
            _observersCount--;
            if (!_fogOfWarDetectionEnable)
            {
                return;
            }

            if (_observersCount < 0)
            {
                _observersCount = 0;
                 Debug.LogError("Negative observers number!");
            }

            if (_observersCount < 1)
            {
                _group.Hide(false);
            }
        }
        
        /// <summary>
        /// Counts still change while disabled; EnableHidingInFog hands the decision back to the
        /// group's HideWhenNecessary.
        /// </summary>
        public void DisableHidingInFog()
        {
            _fogOfWarDetectionEnable = false;
            _group.Show();
        }

        public void EnableHidingInFog()
        {
            _fogOfWarDetectionEnable = true;
            _group.HideWhenNecessary();
        }
    }
}
