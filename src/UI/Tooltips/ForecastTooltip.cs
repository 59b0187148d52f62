/*
 * Tooltip that shows a translated title, a production time line and a line of efficiency
 * modifiers. Awake resolves the translated strings once, so a language change made later is not
 * reflected in them. UpdateProductionText builds the efficiency text from the mood and temperature
 * multipliers, and UpdateProductionTime fills the time line. Show turns both lines on and anchors
 * the tooltip at the cursor's right-top.
 */
using Language;
using System.Text;
using TMPro;
using UnityEngine;

namespace UI.Tooltips
{
    public class ForecastTooltip : TooltipUI
    {
        const string titleTranslationKey = "Code.ForecastTooltip. Label";
        const string fromSeasonTranslationKey = "Code.Production.temperatureModifier";
        const string fromMoodTranslationKey = "Code.Production.moodModifier";
        const string efficiencyLabelTranslationKey = "Code.Production.efficiencyModifiers_Label";

        [SerializeField] TextMeshProUGUI title;
        [SerializeField] TextMeshProUGUI productionEfficiencyTextLabel;
        [SerializeField] TextMeshProUGUI productionTextLabel;
        
        private string fromSeasonTranslationText;
        private string fromMoodTranslationText;
        private string efficiencyLabelTranslationText;

        public override void Awake()
        {
            base.Awake();
            title.text = LEManager.Get(titleTranslationKey);
            fromSeasonTranslationText = LEManager.Get(fromSeasonTranslationKey);
            fromMoodTranslationText = LEManager.Get(fromMoodTranslationKey);
            efficiencyLabelTranslationText = LEManager.Get(efficiencyLabelTranslationKey);
        }

        public void Show()
        {
            productionTextLabel.gameObject.SetActive(true);
            productionEfficiencyTextLabel.gameObject.SetActive(true);
            // This calls the base overload with this tooltip's own element id.
            Show(UIElementID, EToolTipCursorAnchor.Right_Top);
        }

        public void UpdateProductionText(int workersCount, float moodEfficiencyModifier, float temperatureEfficiencyModifier)
        {
            // When there are no workers, the time line is replaced with the no-workers text and
            // the efficiency text is cleared. When there are workers, the time line is left alone
            // here and is set through UpdateProductionTime.
            if (workersCount > 0)
            {
                // Both values are multipliers where 1 means no effect. If both are exactly 1, the
                // efficiency line is emptied.
                if (moodEfficiencyModifier != 1f || temperatureEfficiencyModifier != 1f)
                {
                    StringBuilder sb = new StringBuilder();
                    // AppendLine puts the label and a colon on their own first line.
                    sb.AppendLine(efficiencyLabelTranslationText + ": ");

                    if (moodEfficiencyModifier != 1f)
                    {
                        if (moodEfficiencyModifier < 1f)
                        {
                            sb.Append("-");
                            // A multiplier below 1 is shown as a percentage penalty: 0.85 gives
                            // 100 × 0.15 = 15, so the text reads "-15% ".
                            sb.Append(Mathf.Round(100f * (1f - moodEfficiencyModifier)));
                            sb.Append("% ");
                        }
                        else
                        {
                            sb.Append("+");
                            // A multiplier above 1 is shown as a bonus: 1.2 gives 100 × 0.2 = 20,
                            // so the text reads "+20% ".
                            sb.Append(Mathf.Round(100f * (moodEfficiencyModifier - 1f)));
                            sb.Append("% ");
                        }

                        sb.Append(fromMoodTranslationText);
                        // The mood line ends with a newline and the temperature line does not. For
                        // example, with both modifiers set the text reads "label: ", then "-15%
                        // mood", then "+20% season", each on its own line.
                        sb.Append("\n");
                    }

                    if (temperatureEfficiencyModifier != 1f)
                    {
                        if (temperatureEfficiencyModifier < 1f)
                        {
                            sb.Append("-");
                            sb.Append(Mathf.Round(100f * (1f - temperatureEfficiencyModifier)));
                            sb.Append("% ");
                        }
                        else
                        {
                            sb.Append("+");
                            sb.Append(Mathf.Round(100f * (temperatureEfficiencyModifier - 1f)));
                            sb.Append("% ");
                        }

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
                // In the no-workers text, the two translations are joined by a space rather than a
                // colon.
                productionTextLabel.text = LEManager.Get("Code.production_timeLabel") + " " + LEManager.Get("Code.production_timeLabel_noWorkers");
                productionEfficiencyTextLabel.text = "";
            }
        }

        public void UpdateProductionTime(string newTime)
        {
            productionTextLabel.text = LEManager.Get("Code.production_timeLabel") + ": " + newTime;
        }
    }
}
