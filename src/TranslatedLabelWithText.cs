/*
 * A UI element with an optional translated label and a free text label, plus methods to show or
 * hide the element.
 */
using Language;
using TMPro;
using UnityEngine;

public class TranslatedLabelWithText : UIObject
{
    [SerializeField]
    private bool hasLabel;
    [SerializeField]
    private string labelTranslationKey;
    [SerializeField]
    private TextMeshProUGUI translatedLabel;

    [SerializeField]
    private TextMeshProUGUI textLabel;

    protected override void Init()
    {
        base.Init();

        // The label is translated once at Init and is not updated if the language changes later.
        if(hasLabel)
        {
            translatedLabel.text = LEManager.Get(labelTranslationKey, false);
        }
    }

    public void SetTextLabel(string value)
    {
        textLabel.text = value;
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }
}
