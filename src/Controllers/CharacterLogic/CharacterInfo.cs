/*
 * Per-character data record serialized with Newtonsoft.Json, holding identity, face, experience,
 * age, house and items plus an optional health object. Health is created lazily, copied deeply on
 * clone and can be reset to nothing.
 */
using Gameplay.Units;
using Newtonsoft.Json;
using static Gameplay.Units.ItemsContainer;

namespace Controllers.CharacterLogic
{
    public class CharacterInfo
    {
        public string Name;

        /// <summary>
        /// JsonProperty lets the private field round-trip through JSON, while the read-only
        /// accessor below is ignored.
        /// </summary>
        [JsonProperty]
        private Health _health;
        [JsonIgnore]
        public Health Health => _health;

        public string FaceId;
        public Plugins.CharacterNameGenerator.GenderType Gender;
        public int ExperiencePoints;
        public int ExperienceLevel = 1;
        /// <summary>
        /// Newborns keep -1 until the sunrise ageing step in CitizensController raises it to 0.
        /// </summary>
        public int Age = -1;
        public long HouseId;
        public ItemsContainerInfo ItemsInfo;

        public CharacterInfo Clone()
        {
            // MemberwiseClone copies fields shallowly, so health is replaced by a new object with
            // the same max and current HP; other reference-type fields stay shared with the
            // original.
            CharacterInfo clone = MemberwiseClone() as CharacterInfo;
            
            if (clone != null && _health != null)
            {
                clone._health = new Health();
                clone._health.SetMaxHp(_health.GetMaxHealth());
                clone._health.SetHp(_health.Hp);
            }
            
            return clone;
        }

        /// <summary>
        /// Creates health only when none exists, so an existing or loaded value is kept and
        /// maxHealthPoints is then ignored.
        /// </summary>
        public void InitHealth(float maxHealthPoints)
        {
            if (_health == null)
            {
                _health = new Health();
                _health.SetMaxHp(maxHealthPoints);
            }
        }

        /// <summary>
        /// Clearing health lets a later InitHealth call build it afresh with a new maximum.
        /// </summary>
        public void ResetHealth()
        {
            _health = null;
        }
    }
}
