/*
 * Tooltip for production with three modes: current production, next production and locked. Awake
 * caches every translated string once. Show(bool) picks the current or next title and decides
 * whether the player info line appears. Show(string) is the locked mode: it hides both production
 * lines and puts the given text into the player info line. UpdateProductionText and
 * UpdateProductionTime fill the efficiency and time lines, and both Show overloads anchor the
 * tooltip at the right-top of the cursor.
 */
using Language;
using System.Text;
using TMPro;
using UnityEngine;

namespace UI.Tooltips
{
    public class ProductionTooltip : TooltipUI
    {
        const string currentProductionTitleKey = "Code.production_current_titleLabel";
        const string nextProductionTitleKey = "Code.production_next_titleLabel";
        const string playerInfoTranslationKey = "Code.productionTooltip.playerInfo";
        const string lockedProductionTitleKey = "Code.production_locked_titleLabel";
        const string fromSeasonTranslationKey = "Code.Production.temperatureModifier";
        const string fromMoodTranslationKey = "Code.Production.moodModifier";
        const string efficiencyLabelTranslationKey = "Code.Production.efficiencyModifiers_Label";

        [SerializeField] TextMeshProUGUI title;
        [SerializeField] TextMeshProUGUI playerInfo;
        [SerializeField] TextMeshProUGUI productionEfficiencyTextLabel;
        [SerializeField] TextMeshProUGUI productionTextLabel;

        private string lockedProductionTitleText;
        private string currentProductionTitleText;
        private string nextProductionTitleText;
        private string playerInfoTranslationText;
        private string fromSeasonTranslationText;
        private string fromMoodTranslationText;
        private string efficiencyLabelTranslationText;

        public override void Awake()
        {
            base.Awake();
            currentProductionTitleText = LEManager.Get(currentProductionTitleKey);
            nextProductionTitleText = LEManager.Get(nextProductionTitleKey);
            lockedProductionTitleText = LEManager.Get(lockedProductionTitleKey);
            playerInfoTranslationText = LEManager.Get(playerInfoTranslationKey);
            fromSeasonTranslationText = LEManager.Get(fromSeasonTranslationKey);
            fromMoodTranslationText = LEManager.Get(fromMoodTranslationKey);
            efficiencyLabelTranslationText = LEManager.Get(efficiencyLabelTranslationKey);
            // The player info line starts with the default translated hint.
            playerInfo.text = playerInfoTranslationText;
        }

        public void Show(bool currentProduction)
        {
            if (currentProduction)
            {
                title.text = currentProductionTitleText ?? "";
                // In current-production mode the player info line is hidden; in next-production
                // mode it is shown.
                playerInfo.gameObject.SetActive(false);
            }
            else
            {
                title.text = nextProductionTitleText ?? "";
                playerInfo.gameObject.SetActive(true);
            }

            // These lines may have been hidden by the locked Show, so they are turned back on
            // here.
            productionTextLabel.gameObject.SetActive(true);
            productionEfficiencyTextLabel.gameObject.SetActive(true);

            // This restores the default hint, which the locked Show overwrites with its own text.
            playerInfo.text = playerInfoTranslationText;
            Show(UIElementID, EToolTipCursorAnchor.Right_Top);
        }

        public void Show(string lockedText)
        {
            title.text = lockedProductionTitleText ?? "";
            // Locked mode shows only the title and the given text, with both production lines
            // turned off.
            productionTextLabel.gameObject.SetActive(false);
            productionEfficiencyTextLabel.gameObject.SetActive(false);
            playerInfo.gameObject.SetActive(true);
            playerInfo.text = lockedText;
            Show(UIElementID, EToolTipCursorAnchor.Right_Top);
        }

        public void UpdateProductionText(int workersCount, float moodEfficiencyModifier, float temperatureEfficiencyModifier)
        {
            // When there are no workers, the time line gets the no-workers text and the efficiency
            // text is cleared. When there are workers, only the efficiency text is written here.
            if (workersCount > 0)
            {
                // Both modifiers are multipliers where 1 means no effect. Only values that are not
                // exactly 1 produce a line, and if both are 1 the text is emptied.
                if (moodEfficiencyModifier != 1f || temperatureEfficiencyModifier != 1f)
                {
                    StringBuilder sb = new StringBuilder();
                    // The label and a colon go on their own first line.
                    sb.AppendLine(efficiencyLabelTranslationText + ": ");

                    if (moodEfficiencyModifier != 1f)
                    {
                        if (moodEfficiencyModifier < 1f)
                        {
                            sb.Append("-");
                            // A penalty is shown as a percentage: 0.7 gives 100 × 0.3 = 30, so the
                            // text reads "-30% ".
                            sb.Append(Mathf.Round(100f * (1f - moodEfficiencyModifier)));
                            sb.Append("% ");
                        }
                        else
                        {
                            sb.Append("+");
                            // A bonus is shown as a percentage: 1.1 gives 100 × 0.1 = 10, so the
                            // text reads "+10% ".
                            sb.Append(Mathf.Round(100f * (moodEfficiencyModifier - 1f)));
                            sb.Append("% ");
                        }

                        sb.Append(fromMoodTranslationText);
                        // The mood line always ends with a newline. With mood 1.1 and temperature
                        // 1, the text is "label: ", then "+10% mood", followed by a trailing line
                        // break.
                        sb.Append("\n");
                    }

                    if (temperatureEfficiencyModifier != 1f)
                    {
                        if (temperatureEfficiencyModifier < 1f)
                        {
                            sb.Append("-");
                            // The temperature value is formatted the same way, so 0.75 becomes
                            // "-25% ".
                            sb.Append(Mathf.Round(100f * (1f - temperatureEfficiencyModifier)));
                            sb.Append("% ");
                        }
                        else
                        {
                            sb.Append("+");
                            sb.Append(Mathf.Round(100f * (temperatureEfficiencyModifier - 1f)));
                            sb.Append("% ");
                        }

                        // The temperature line has no trailing newline because it is always the
                        // last line.
                        sb.Append(fromSeasonTranslationText);
                    }

                    productionEfficiencyTextLabel.text = sb.ToString();
                }
                else
                {
                    productionEfficiencyTextLabel.text = "";
                }
            }
            else
            {
                // In the no-workers text, the two translations are joined by a space rather than
                // by the colon used in UpdateProductionTime.
                productionTextLabel.text = LEManager.Get("Code.production_timeLabel") + " " + LEManager.Get("Code.production_timeLabel_noWorkers");
                productionEfficiencyTextLabel.text = "";
            }
        }

        public void UpdateProductionTime(string newTime)
        {
            // The time line reads as the translated label, a colon and then the time string the
            // caller has already formatted.
            productionTextLabel.text = LEManager.Get("Code.production_timeLabel") + ": " + newTime;
        }
    }
}
