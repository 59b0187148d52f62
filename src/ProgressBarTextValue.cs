/*
 * Drives a labelled progress bar made of a fill image and three text parts: the current value, a
 * separator sign and the maximum. Each setter writes the labels first and then the fill amount,
 * which is taken as a 0 to 1 fraction.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProgressBarTextValue : MonoBehaviour
{
    [SerializeField] private Image fillBar;
    [SerializeField] private TextMeshProUGUI nameLabel;
    [SerializeField] private TextMeshProUGUI currentValueLabel;
    [SerializeField] private TextMeshProUGUI signLabel;
    [SerializeField] private TextMeshProUGUI maxValueLabel;

    public void SetName(string name)
    {
        nameLabel.text = name;
    }

    private void SetLabels(string currentLabelText, string signLabelText, string maxLabelText)
    {
        currentValueLabel.text = currentLabelText;
        signLabel.text = signLabelText;
        maxValueLabel.text = maxLabelText;
    }

    public void SetPercentProgressLabel(float percentages)
    {
        // For example, 0.456 shows "45.6", "%" and an empty maximum, and fills the bar to 0.456.
        SetLabels((percentages * 100).ToString("0.0"), "%", string.Empty);
        ChangeProgressFillBar(percentages);
    }

    public void SetProgressLabel(float currentValue, float maxValue, bool currentUnknown = false)
    {
        if (currentUnknown)
        {
            SetLabels(string.Empty, "?", string.Empty);
        }
        else
        {
            SetLabels(NumbersContainer.GetFloatAsString(currentValue), "/", NumbersContainer.GetFloatAsString(maxValue));
        }

        // The fill is still currentValue / maxValue when only "?" is shown. For example, 3 of 12
        // fills a quarter.
        ChangeProgressFillBar(currentValue / maxValue);
    }

    public void SetProgressColor(Color color)
    {
        fillBar.color = color;
    }

    private void ChangeProgressFillBar(float fillValue)
    {
        fillBar.fillAmount = fillValue;
    }
}
