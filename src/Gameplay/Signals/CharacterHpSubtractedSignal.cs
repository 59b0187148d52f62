/*
 * Defines an immutable signal that pairs a character with an HpSubtractData record, which stores
 * the amount removed, the resulting HP state and the reason.
 */
using System;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Newtonsoft.Json;

namespace Gameplay.Signals
{
    public readonly struct CharacterHpSubtractedSignal
    {
        public readonly Character Character;
        public readonly HpSubtractData HpSubtractData;

        public CharacterHpSubtractedSignal(Character character, HpSubtractData hpSubtractData)
        {
            Character = character;
            HpSubtractData = hpSubtractData;
        }
    }

    /// <summary>
    /// Unlike the signal, this record has mutable public fields and is marked for both Unity
    /// serialization and Json.NET.
    /// </summary>
    [Serializable]
    public struct HpSubtractData
    {
        [JsonProperty] public SubtractionHpReason subtractionReason;
        [JsonProperty] public float hpState;
        [JsonProperty] public float value;

        /// <summary>
        /// Parameters come as value, hpState, reason, which is a different order from the field
        /// declarations.
        /// </summary>
        public HpSubtractData(float value, float hpState, SubtractionHpReason subtractionReason)
        {
            this.value = value;
            this.hpState = hpState;
            this.subtractionReason = subtractionReason;
        }
    }
}
