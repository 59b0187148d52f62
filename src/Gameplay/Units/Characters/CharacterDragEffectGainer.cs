/*
 * Turns drugs dragged onto a character into healing. Only the part of the amount the character can
 * still use is applied and taken from the source container. Other resources have no effect.
 */
using System.Collections.Generic;
using Controllers.Dragging.Strategies;
using Gameplay.GameResources;

namespace Gameplay.Units.Characters
{
    public class CharacterDragEffectGainer : IEffectGainer
    {
        private readonly Health _health;

        public CharacterDragEffectGainer(Health health)
        {
            _health = health;
        }

        public void GainEffectFrom(ResourceID resourceID, float quantity, IDragContainerHandler from)
        {
            if (resourceID == ResourceID.res_drugs)
            {
                if (_health.IsMaxWithNoTolerance)
                    return;
                
                // Health is counted as a fraction from 0 to 1. For example, at 0.7 health and a
                // quantity of 0.5, the gap is 0.3, so 0.3 is healed and 0.3 drugs are removed.
                var maxDeltaHealthAmount = 1f - _health.GetHealthAmount01();
                var deltaHealthAmount = maxDeltaHealthAmount >= quantity ? quantity : maxDeltaHealthAmount;

                _health.AddHp01(deltaHealthAmount);

                from.RemoveResourcesDuringDrag(new Dictionary<ResourceID, float>
                    {{ResourceID.res_drugs, deltaHealthAmount}});
            }
        }
    }
}
