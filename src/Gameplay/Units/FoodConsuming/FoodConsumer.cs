/*
 * Feeds one character per call from a container, taking rations first and then cans, up to the
 * day's ration. A meal below StarvingRatio of the ration marks the character as starving and costs
 * hp; otherwise it heals. A loss that would drop hp to zero or below only sets ShouldDie, and the
 * death is left to KillFromStarving.
 */
using System;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Gameplay.Units.FoodConsuming
{
    /// <summary>
    /// Feeds one character once a day from a container: a full ration heals, too little costs hp,
    /// and a loss the character cannot survive is held back until KillFromStarving.
    /// </summary>
    public class FoodConsumer
    {
        private static readonly ResourceID[] FoodTypes = { ResourceID.res_food_rations, ResourceID.res_cans };

        private readonly Character _character;

        public FoodConsumer(Character character)
        {
            _character = character;
        }

        public event Action OnStarving;

        public bool IsStarving { get; private set; }

        public bool ShouldDie { get; private set; }

        public void TryToConsume(ResourcesContainer container, FoodConsumingData data)
        {
            // Cleared at each meal so the flag reports only this meal's outcome.
            ShouldDie = false;
            Health health = _character.Health;
            if (health == null || _character.IsDead())
            {
                return;
            }

            float ration = _character.IsChild ? data.ChildConsumePerDay : data.ConsumePerDay;
            float eaten = Eat(container, ration);
            // The small epsilon keeps float error from starving a character who ate exactly the
            // threshold: with a ration of 1 and a ratio of 0.5, eating 0.5 is not starving. A zero
            // ration never starves.
            IsStarving = ration > 0f && eaten < ration * data.StarvingRatio - 0.0001f;

            if (!IsStarving)
            {
                health.AddHp01(data.HealHp);
                return;
            }

            // The loss is SubtractHp plus a random offset within plus or minus the variance,
            // clamped so it is never negative.
            float loss = Mathf.Max(0f, data.SubtractHp + Random.Range(-data.SubtractHpVariance, data.SubtractHpVariance));
            if (health.Hp - loss <= 0f)
            {
                ShouldDie = true;
            }
            else
            {
                health.SubtractHp(loss, SubtractionHpReason.Starvation);
            }

            OnStarving?.Invoke();
        }

        public void KillFromStarving(FoodConsumingData data)
        {
            ShouldDie = false;
            Health health = _character.Health;
            if (health != null && !_character.IsDead())
            {
                health.SubtractHp(health.Hp, SubtractionHpReason.Starvation);
            }
        }

        private static float Eat(ResourcesContainer container, float ration)
        {
            float eaten = 0f;
            if (container == null)
            {
                return eaten;
            }

            foreach (ResourceID food in FoodTypes)
            {
                // Takes what is still owed, limited by the stock; a failed removal adds nothing to
                // eaten.
                float take = Mathf.Min(ration - eaten, container.GetResourceQuantity(food));
                if (take > 0f && container.RemoveResource(food, take))
                {
                    eaten += take;
                }
            }

            return eaten;
        }
    }
}
