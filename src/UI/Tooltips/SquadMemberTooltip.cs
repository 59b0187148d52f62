/*
 * Builds and displays a tooltip for a squad member. The title is the character's name, and the
 * description lists hit points, estimated time to heal, experience level and experience-based
 * modifiers. Localized labels are looked up once in Awake and reused. Show(Character, ...) stores
 * the soldier and the two configs that the healing estimates read, so UpdateDescription can
 * rebuild the text until Hide clears the soldier. Show(string) reuses the same panel for plain
 * text, with the title panel hidden.
 */
using System.Text;
using Controllers.Time;
using Game;
using Gameplay.Buildings;
using Gameplay.Units.Characters;
using Gameplay.Units.FoodConsuming;
using Language;
using TMPro;
using UnityEngine;
using static Gameplay.Units.Characters.CharacterDraft;

namespace UI.Tooltips
{
    public class SquadMemberTooltip : TooltipUI
    {
        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private TextMeshProUGUI _description;

        [SerializeField]
        private GameObject _titlePanel;

        /// <summary>
        /// Localization keys; Awake resolves each one into the matching underscore-prefixed text
        /// field.
        /// </summary>
        private const string scavengeSpeedTextKey = "Code.CharacterExperience.ScavengingSpeed";
        private const string hpTextKey = "Code.hitpointsText";
        private const string levelTextKey = "Code.soldierLevelText";
        private const string levelRookieTextKey = "Code.soldierLevelText.Rookie";
        private const string levelExperiencedTextKey = "Code.soldierLevelText.Experienced";
        private const string levelVeteranTextKey = "Code.soldierLevelText.Veteran";
        private const string levelEliteTextKey = "Code.soldierLevelText.Elite";
        private const string minChanceTranslationKey = "Code.CharacterExperience.MinChanceToHit";
        private const string closeDistanceTranslationKey = "Code.CharacterExperience.CloseDistance";
        private const string timeToHealTranslationKey = "Code.tooltip.soldier.timeToHeal";
        private const string driverShootingTranslationKey = "Code.tooltip.soldier.driverShooting";
        private const string accuracyInVehicleTranslationKey = "Code.tooltip.soldier.accuracyInVehicle";
        private string _scavengeSpeedText;
        private string _hpText;
        private string _levelText;
        private string _rookieLevelText;
        private string _experiencedLevelText;
        private string _veteranLevelText;
        private string _eliteLevelText;
        private string _minChanceText;
        private string _closeDistanceText;
        private string _timeToHealText;
        private string _driverShootingText;
        private string _accuracyInVehicleText;
        /// <summary>
        /// Set by the character overload of Show and cleared by Hide; UpdateDescription refreshes
        /// only while it is set.
        /// </summary>
        private Character _soldier;
        /// <summary>
        /// Both configs are read by the time-to-heal methods, so they must be stored by Show before
        /// any description is built.
        /// </summary>
        private GameConfig _gameConfig;
        private FoodConsumingConfig _foodConsumingConfig;

        /// <summary>
        /// Calls base Awake first so the RectTransform lookup happens, then resolves every label
        /// once.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            _hpText = LEManager.Get(hpTextKey);
            _scavengeSpeedText = LEManager.Get(scavengeSpeedTextKey);
            _levelText = LEManager.Get(levelTextKey);
            _rookieLevelText = LEManager.Get(levelRookieTextKey);
            _experiencedLevelText = LEManager.Get(levelExperiencedTextKey);
            _veteranLevelText = LEManager.Get(levelVeteranTextKey);
            _eliteLevelText = LEManager.Get(levelEliteTextKey);
            _minChanceText = LEManager.Get(minChanceTranslationKey);
            _closeDistanceText = LEManager.Get(closeDistanceTranslationKey);
            _timeToHealText = LEManager.Get(timeToHealTranslationKey);
            _driverShootingText = LEManager.Get(driverShootingTranslationKey);
            _accuracyInVehicleText = LEManager.Get(accuracyInVehicleTranslationKey);
        }

        public void Show(Character soldier, GameConfig gameConfig, FoodConsumingConfig foodConsumingConfig)
        {
            _soldier = soldier;

            _gameConfig = gameConfig;
            _foodConsumingConfig = foodConsumingConfig;

            // Re-enables the title panel, because the text-only overload turns it off.
            _titlePanel.SetActive(true);

            _title.text = soldier.Name;
            _description.text = GetSoldierDescription(_soldier);

            // Passes the stored UIElementID to the base Show. The base Show re-applies the
            // anchors, rebuilds the layout and activates the tooltip.
            Show(UIElementID, EToolTipCursorAnchor.Right_Top);
        }

        public void Show(string tooltipText)
        {
            // Hides the title panel and shows the given text as-is.
            _titlePanel.SetActive(false);
            _description.text = tooltipText;

            Show(UIElementID, EToolTipCursorAnchor.Right_Top);
        }

        /// <summary>
        /// Recomputes the text from the stored soldier so changes in HP or level are reflected;
        /// does nothing after Hide.
        /// </summary>
        public void UpdateDescription()
        {
            if (_soldier != null)
            {
                _description.text = GetSoldierDescription(_soldier);
            }
        }

        public override void Hide(bool canShowLog = true)
        {
            base.Hide(canShowLog);
            // Clearing the soldier after the base hide stops UpdateDescription from rewriting the
            // text of a hidden tooltip.
            _soldier = null;
        }

        /// <summary>
        /// Assembles lines in a fixed order: HP, time to heal, level, then either the combat
        /// modifiers or the driver note, then the scavenging bonus. If the character has no
        /// experience component, the text ends after the heal line.
        /// </summary>
        private string GetSoldierDescription(Character soldier)
        {
            string timeToHealString = "";
            // An estimate is made only for damaged characters. A character in a building uses the
            // medbay estimate only if the building has a treatment module and its treatment work
            // is treating this soldier; otherwise the food-based estimate is used.
            if (soldier.Health != null && soldier.Health.IsMax == false)
            {
                if (soldier.Group.IsInBuilding())
                {
                    Building building = soldier.Group.GetOccupiedBuilding();
                    if (building != null
                        && building.Draft != null
                        && building.Draft.HasSoldiersTreatmentModule
                        && building.TreatmentSubWork != null
                        && building.TreatmentSubWork.IsTreated(soldier))
                    {
                        timeToHealString = GetTimeToHealInMedbay(soldier, building);
                    }
                    else
                    {
                        timeToHealString = GetTimeToHealOutsideMedbay(soldier);
                    }
                }
                else
                {
                    timeToHealString = GetTimeToHealOutsideMedbay(soldier);
                }
            }

            StringBuilder descriptionBuilder = new StringBuilder();
            if (soldier.Health != null)
            {
                descriptionBuilder.Append(_hpText);
                descriptionBuilder.Append(": ");
                // Current HP is rounded to a whole number, while max HP is formatted as a float.
                descriptionBuilder.Append(NumbersContainer.GetNumberAsString(Mathf.RoundToInt(soldier.Health.Hp)));
                descriptionBuilder.Append(" / ");
                descriptionBuilder.AppendLine(NumbersContainer.GetFloatAsString((float)soldier.Health.GetMaxHealth()));
            }

            // An empty string means no estimate was made, because health is full or missing.
            if (timeToHealString != "")
            {
                descriptionBuilder.AppendLine(timeToHealString);
            }

            if (soldier.CharacterExperience == null)
            {
                return descriptionBuilder.ToString();
            }

            descriptionBuilder.Append(_levelText);
            descriptionBuilder.Append(": ");
            // The level is matched as a string; a value other than "1" to "4" appends no level
            // name.
            switch (soldier.CharacterExperience.GetCurrentLevel())
            {
                case "1":
                    descriptionBuilder.AppendLine(_rookieLevelText);
                    break;
                case "2":
                    descriptionBuilder.AppendLine(_experiencedLevelText);
                    break;
                case "3":
                    descriptionBuilder.AppendLine(_veteranLevelText);
                    break;
                case "4":
                    descriptionBuilder.AppendLine(_eliteLevelText);
                    break;
            }

            CharacterModifiers characterModifiers = soldier.CharacterExperience.GetCurrentCharacterModifiers();


            // Drivers get a single note instead of the hit-chance, close-range and in-vehicle
            // accuracy lines.
            if (soldier.VehicleModule.IsDriver)
            {
                descriptionBuilder.AppendLine(_driverShootingText);
            }
            else
            {
                // Multipliers equal to 1 are skipped; any other value shows as a percentage after
                // "+", e.g. 1.25 gives 100 * 0.25 = 25%.
                if (characterModifiers.minHitChanceMultiplier != 1)
                {
                    descriptionBuilder.Append(_minChanceText);
                    descriptionBuilder.Append(": +");
                    descriptionBuilder.Append(NumbersContainer.GetFloatAsString(100f * (characterModifiers.minHitChanceMultiplier - 1f)));
                    descriptionBuilder.AppendLine("%");
                }

                if (characterModifiers.closeRangeMultiplier != 1)
                {
                    descriptionBuilder.Append(_closeDistanceText);
                    descriptionBuilder.Append(": +");
                    descriptionBuilder.Append(NumbersContainer.GetFloatAsString(100 * (characterModifiers.closeRangeMultiplier - 1)));
                    descriptionBuilder.AppendLine("%");
                }

                if (soldier.VehicleModule.InVehicle)
                {
                    descriptionBuilder.Append(_accuracyInVehicleText);
                    descriptionBuilder.Append(": ");
                    // This line has no "+" prefix, so the sign comes from the value: a modifier of
                    // 0.8 gives 100 * -0.2 = -20.
                    descriptionBuilder.Append(NumbersContainer.GetFloatAsString(100 * (soldier.FightModule.GetAccuracyModifer() - 1)));
                    descriptionBuilder.AppendLine("%");
                }
            }

            if (characterModifiers.scavengingSpeedMultiplier != 1)
            {
                descriptionBuilder.Append(_scavengeSpeedText);
                descriptionBuilder.Append(": +");
                descriptionBuilder.Append(NumbersContainer.GetFloatAsString(100 * (characterModifiers.scavengingSpeedMultiplier - 1)));
                // Uses Append rather than AppendLine, so the text has no trailing line break when
                // this line is present.
                descriptionBuilder.Append("%");
            }

            return descriptionBuilder.ToString();
        }

        /// <summary>
        /// Estimates whole days of food-based healing, where each day heals HealHp as a fraction of
        /// max HP. E.g. max 100, HP 40, HealHp 0.25: (100 - 40) / (0.25 * 100) = 2.4, rounded up to
        /// 3 days. Before today's consumption hour, one day is dropped because today's heal is
        /// still to come. A result of 0 is shown as 0.5.
        /// </summary>
        private string GetTimeToHealOutsideMedbay(Character soldier)
        {
            FoodConsumingData foodData = _foodConsumingConfig.GetFoodConsumingData();
            int daysHealing = Mathf.CeilToInt((soldier.Health.GetMaxHealth() - soldier.Health.Hp)
                / (foodData.HealHp * soldier.Health.GetMaxHealth()));

            if (TimeController.Hour < _gameConfig.hourOfConsuming)
            {
                daysHealing--;
            }

            string days = NumbersContainer.GetNumberAsString(daysHealing);

            if (daysHealing == 0)
            {
                days = "0.5";
            }

            return _timeToHealText + ": " + days + " d";
        }

        /// <summary>
        /// Simulates bed healing during daylight plus one food heal per consumption, and returns
        /// the result as hours and minutes. Beds restore BedHealingSpeed HP per hour, and night
        /// hours are added to the elapsed time when healing crosses sunset.
        /// </summary>
        private string GetTimeToHealInMedbay(Character soldier, Building building)
        {
            FoodConsumingData foodData = _foodConsumingConfig.GetFoodConsumingData();
            float fullHealTime;
            // Daylight span: with sunrise 6 and sunset 20 it is 14, so a night lasts 24 - 14 = 10
            // hours.
            float dayLength = TimeController.SunsetHour - TimeController.SunriseHour;
            float hpToRestore = soldier.Health.GetMaxHealth() - soldier.Health.Hp;
            float healTime = hpToRestore / building.Draft.BedHealingSpeed;

            // If bed healing alone would run past sunset, one night (24 - dayLength) is added to
            // the time.
            if (TimeController.Hour + healTime > TimeController.SunsetHour)
            {
                healTime += 24 - dayLength;
            }

            // fullHealTime is the time until the next consumption hour. Example with sunrise 6,
            // sunset 20 and consumption 12: at hour 9 it is 12 - 9 = 3; at hour 3 it counts from
            // sunrise, giving 6; at hour 15 it is (12 - 6) + 10 + (20 - 15) = 21.
            if (TimeController.Hour <= _gameConfig.hourOfConsuming)
            {
                fullHealTime = _gameConfig.hourOfConsuming - (TimeController.Hour < TimeController.SunriseHour ? TimeController.SunriseHour : TimeController.Hour);
            }
            else
            {
                fullHealTime = _gameConfig.hourOfConsuming - TimeController.SunriseHour +                          // Rest of original day
                (24 - dayLength) +                                                    // Nights
                (TimeController.Hour > TimeController.SunsetHour ? 0 : TimeController.SunsetHour - TimeController.Hour);
            }

            // If beds cannot finish before the next meal, HP at that moment is taken as current HP
            // plus bed healing so far plus one food heal. The remainder is then covered by whole
            // days, then the span from the consumption hour to sunset, then a final partial
            // stretch at bed speed.
            if (healTime > fullHealTime)
            {
                // One food heal restores a fraction of max HP.
                float foodHealHp = foodData.HealHp * soldier.Health.GetMaxHealth();
                hpToRestore = soldier.Health.GetMaxHealth() - (soldier.Health.Hp + (building.Draft.BedHealingSpeed * fullHealTime) + foodHealHp);
                healTime = fullHealTime;

                if (hpToRestore > 0)
                {
                    // add whole days unless less is enough to restore
                    while ((hpToRestore / ((building.Draft.BedHealingSpeed * dayLength) + foodHealHp)) >= 1)
                    {
                        // Each full day gives dayLength hours of bed healing plus one food heal;
                        // e.g. speed 5, dayLength 14 and food heal 25 give 95 HP per day.
                        hpToRestore -= (building.Draft.BedHealingSpeed * dayLength) + foodHealHp;
                        healTime += dayLength;
                    }

                    // If the remainder exceeds what beds restore between the consumption hour and
                    // sunset, that whole span is used before the final stretch.
                    if (hpToRestore > (building.Draft.BedHealingSpeed * (TimeController.SunsetHour - _gameConfig.hourOfConsuming)))
                    {
                        healTime += (TimeController.SunsetHour - _gameConfig.hourOfConsuming);
                        hpToRestore -= (TimeController.SunsetHour - _gameConfig.hourOfConsuming) * building.Draft.BedHealingSpeed;
                    }

                    healTime += hpToRestore / building.Draft.BedHealingSpeed;
                }
            }

            // Hours are floored and the fraction becomes minutes, so 5.75 is shown as "5 h 45 m".
            return _timeToHealText + ": "
                + NumbersContainer.GetNumberAsString(Mathf.FloorToInt(healTime)) + " h "
                + NumbersContainer.GetNumberAsString(Mathf.RoundToInt(60f * (healTime % 1f))) + " m";
        }
    }
}
