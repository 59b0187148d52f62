/*
 * Food consumption tuning. GetFoodConsumingData builds a new data object on each call from the
 * base values. It then adds the extra HP amounts of every modifier whose content is unlocked in
 * the current save.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// One content-gated bonus; both amounts are added on top of the base values.
    /// </summary>
    [System.Serializable]
    public class FoodConsumeModificator
    {
        [SerializeField] private string contentId;
        [SerializeField] private float additionalSubtractHp;
        [SerializeField] private float additionalHealHp;
        
        public string ContentId => contentId;
        public float AdditionalSubtractHp => additionalSubtractHp;
        public float AdditionalHealHp => additionalHealHp;
    }
    
    [CreateAssetMenu(menuName = "Configs/Gameplay/FoodConsumingConfig", fileName = "FoodConsumingConfig", order = 0)]
    public class FoodConsumingConfig : Config
    {
        [SerializeField] private float consumePerDay;
        [SerializeField] private float childConsumePerDay;
        [SerializeField] private float starvingRatio;
        [SerializeField] private float subtractHp;
        [SerializeField] private float subtractHpVariance;
        [SerializeField] private float healHp;

        [SerializeField] private FoodConsumeModificator[] modificators;

        public float ConsumePerDay => consumePerDay;
        
        public Gameplay.Units.FoodConsuming.FoodConsumingData GetFoodConsumingData()
        {
            var foodConsumingData = new Gameplay.Units.FoodConsuming.FoodConsumingData
            {
                ConsumePerDay = consumePerDay,
                ChildConsumePerDay = childConsumePerDay,
                StarvingRatio = starvingRatio,
                SubtractHp = subtractHp,
                SubtractHpVariance = subtractHpVariance,
                HealHp = healHp
            };

            // With no save loaded, only the base values are returned.
            if (SaveHandler.SaveData != null)
            {
                foreach (var modificator in modificators)
                {
                    // Every matching modifier adds its amounts, including several entries with the
                    // same content id. For example, a base subtractHp of 5 and two unlocked
                    // modifiers of 1 and 2 give 8.
                    if (SaveHandler.SaveData.ContentStateController.IsContentUnlocked(modificator.ContentId))
                    {
                        foodConsumingData.SubtractHp += modificator.AdditionalSubtractHp;
                        foodConsumingData.HealHp += modificator.AdditionalHealHp;
                    }
                }
            }
            
            return foodConsumingData;
        }
    }
}
