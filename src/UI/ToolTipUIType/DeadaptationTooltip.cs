/*
 * Lists the resources that de-adapting a Building would return; any other kind of structure yields
 * an empty list.
 */
using System.Collections.Generic;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.GameResources;

namespace UI.ToolTipUIType
{
    public class DeadaptationTooltip : DeconstructionTooltip
    {
        /// <summary>
        /// As an iterator, this computes nothing until the sequence is enumerated and recomputes on
        /// each enumeration, so every read reflects the building's current state.
        /// </summary>
        protected override IEnumerable<KeyValuePair<ResourceData, float>> GetProfitResources()
        {
            if (Structure is Building building)
            {
                var deadaptanceProfit = building.GetPossibleDeadaptationProfit();

                foreach (var deadaptation in deadaptanceProfit)
                {
                    var rType = deadaptation.Key;
                    var rQuantity = deadaptation.Value;
                    var rData = ResourcesDataContainer.GetResourceDataByType(rType);
                    yield return new KeyValuePair<ResourceData, float>(rData, rQuantity);
                }
            }
        }
    }
}
