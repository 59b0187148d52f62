/*
 * Builds localized weapon info strings for the UI. Label translations are looked up once in the
 * constructor, and one StringBuilder is reused for the full info text.
 */
using System.Text;
using Language;

namespace Gameplay.Units.Equipment
{
    public class WeaponTranslationContainer
    {
        private const string MagazineCapacityKey = "Code.magazineCapacityText";
        private const string AttackSpeedKey = "Code.attackSpeedText";
        private const string RangeKey = "Code.rangeText";
        private const string DamageKey = "Code.damageText";

        private readonly string _magazineCapacityText;
        private readonly string _attackSpeedText;
        private readonly string _rangeText;
        private readonly string _damageText;
        private readonly StringBuilder _stringBuilder;

        public WeaponTranslationContainer()
        {
            _magazineCapacityText = LEManager.Get(MagazineCapacityKey, false); 
            _attackSpeedText = LEManager.Get(AttackSpeedKey, false);
            _rangeText = LEManager.Get(RangeKey, false);
            _damageText = LEManager.Get(DamageKey, false);
            _stringBuilder = new StringBuilder();
        }

        /// <summary>
        /// Unlike the other methods, this one looks the label up again on every call instead of
        /// using the cached text.
        /// </summary>
        public string GetMagazineCapacityText(Weapon weapon)
        {
            return string.Format("\n{0}: {1}", LEManager.Get(MagazineCapacityKey, false), weapon.magazineCapacity);
        }

        public string GetMembersMagazineCapacityText(Weapon weapon, float ammo)
        {
            // ammo is scaled by 100 and shown with no decimals against the capacity, so ammo 0.25
            // with capacity 30 gives "25 / 30".
            return string.Format("\n{0}: {1:0} / {2}", _magazineCapacityText, ammo * 100, weapon.magazineCapacity);
        }

        public string GetWeaponInfoText(Weapon weapon)
        {
            // Clearing the shared builder first keeps text from an earlier call out of this one.
            _stringBuilder.Clear();
            // A null translation for the name becomes an empty string, and the description key is
            // the name key with "_description" appended.
            _stringBuilder.Append(LEManager.Get(weapon.GetTranslationKey(), true) ?? "");
            _stringBuilder.Append("\n" + LEManager.Get((weapon.GetTranslationKey() + "_description"), false));
            _stringBuilder.Append(
                string.Format("\n\n{0}: {1:0.#} / sec.", _attackSpeedText, 1 / weapon.Stats.AttackCooldownGts));
            _stringBuilder.Append(string.Format("\n{0}: {1} m.", _rangeText, weapon.Stats.Reach));
            _stringBuilder.Append(string.Format("\n{0}: {1}", _damageText, weapon.Stats.GetDamage()));

            return _stringBuilder.ToString();
        }
    }
}
