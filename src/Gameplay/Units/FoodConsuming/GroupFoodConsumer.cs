using System.Collections.Generic;
using Gameplay.Units.Characters;
using UnityEngine;

namespace Gameplay.Units.FoodConsuming
{
    /// <summary>
    /// Feeds a squad's members from the resources the squad carries.
    /// </summary>
    public class GroupFoodConsumer : MonoBehaviour
    {
        [SerializeField] private Group group;

        private readonly List<FoodConsumer> _toKill = new List<FoodConsumer>();

        /// <summary>
        /// True while any member went hungry at the last meal.
        /// </summary>
        public bool ShouldShowStarving { get; private set; }

        public void ConsumeFood(FoodConsumingData data)
        {
            if (group == null)
            {
                group = GetComponent<Group>();
            }

            ShouldShowStarving = false;
            _toKill.Clear();
            IReadOnlyList<Character> characters = group.Characters;
            for (int i = 0; i < characters.Count; i++)
            {
                FoodConsumer consumer = characters[i].FoodConsumer;
                if (consumer == null)
                {
                    continue;
                }

                consumer.TryToConsume(group.ResourcesContainer, data);
                ShouldShowStarving |= consumer.IsStarving;
                if (consumer.ShouldDie)
                {
                    _toKill.Add(consumer);
                }
            }

            // Killing changes the member list, so it waits until everyone has eaten.
            foreach (FoodConsumer consumer in _toKill)
            {
                consumer.KillFromStarving(data);
            }

            _toKill.Clear();
        }
    }
}
