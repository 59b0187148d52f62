/*
 * Holds the saved state of a partly built structure: target and current partial values, length,
 * rotation and adaptation style. UpdatePartialValue turns a progress fraction into the current
 * value and pushes it to the building's material changer. Init supplies that changer, so it must
 * run before UpdatePartialValue, including on an instance restored from JSON.
 */
using Newtonsoft.Json;
using UnityEngine.Rendering;

namespace Gameplay.Rebuilding
{
    public class PartialBuildingHandler
    {
        private Gameplay.Buildings.BuildingMaterialChanger _buildingMaterialChanger;
        private Gameplay.Buildings.AdaptConfig _adaptConfig; 
        
        /// <summary>
        /// JsonProperty lets Json.NET write these values and restore them through their private
        /// setters when loading.
        /// </summary>
        [JsonProperty]
        public float TargetValue { get; private set; }
        [JsonProperty]
        public float CurrentPartialValue { get; private set; }
        [JsonProperty]
        public float Lenght { get; private set; }
        [JsonProperty]
        public float Rotation { get; private set; }
        [JsonProperty]
        public Gameplay.Buildings.AdaptationStyle AdaptationStyle { get; private set; }
        public float DiffPartialValue => TargetValue - CurrentPartialValue;
        /// <summary>
        /// Returns 1 instead of 0 when the target and current values are equal. For example, 5 and
        /// 5 give 1, while 5 and 3 give 2.
        /// </summary>
        public float ActualDiffPartialValue => DiffPartialValue != 0 ? DiffPartialValue : 1;
        public float MinVolume { get; private set; }
        public float MinValue { get; private set; }

        public void Init(Gameplay.Buildings.BuildingMaterialChanger buildingMaterialChanger, Gameplay.Buildings.AdaptConfig adaptConfig)
        {
            _buildingMaterialChanger = buildingMaterialChanger;
            _adaptConfig = adaptConfig;
        }

        public void SetCurrentPartialValue(float partialValue)
        {
            CurrentPartialValue = partialValue;
        }

        public void SetTargetValue(float targetValue)
        {
            TargetValue = targetValue;
        }

        public void RefreshPartialValue()
        {
            // Jumps straight to the target without telling the material changer, unlike
            // UpdatePartialValue.
            CurrentPartialValue = TargetValue;
        }

        public void UpdatePartialValue(float progress)
        {
            // Progress scales the target. For example, a target of 0.8 at progress 0.5 sets the
            // current value to 0.4, which is then sent to the material changer. If Init has not
            // run, _buildingMaterialChanger is null and this throws.
            SetCurrentPartialValue(TargetValue * progress);
            _buildingMaterialChanger.SetAdaptationValue(CurrentPartialValue);
        }

        public void SetAdaptationStyle(Gameplay.Buildings.AdaptationStyle adaptStyle)
        {
            AdaptationStyle = adaptStyle;
        }
        
        public void SetLenght(float length)
        {
            Lenght = length;
        }

        public void SetRotation(float rotation)
        {
            Rotation = rotation;
        }
    }
}
