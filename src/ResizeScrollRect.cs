/*
 * Switches a scroll area between a normal and an expanded position and size. It keeps the toggle
 * button's label ("more results" or "less results") translated to match. Expand and Reduce set the
 * rect and the label together. OnLanguageChanged chooses the label again from the rect's current
 * size.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Language;

public class ResizeScrollRect : MonoBehaviour
{
    public Button button;
    [SerializeField]
    private TextMeshProUGUI buttonName;
    [SerializeField]
    private RectTransform scrollRect;
    [SerializeField]
    private Vector2 normalAnchoredPosition;
    [SerializeField]
    private Vector2 normalSizeDelta;
    [SerializeField]
    private Vector2 expandedAnchoredPosition;
    [SerializeField]
    private Vector2 expandedSizeDelta;

    private const string MoreResultsTranslationText = "Code.cityFinder.moreResults";
    private const string LessResultsTranslationText = "Code.cityFinder.lessResults";
    private void Start()
    {
        // Subscribes before checking load state; if a language is already loaded, the label is set
        // at once instead of waiting for the next change event.
        LEManager.OnLanguageChanged += OnLanguageChanged;
        if (MonoBehaviourSingleton<LEManager>.Instance.CurrentLaungageLoad)
        {
            OnLanguageChanged();
        }
    }
    private void OnDestroy()
    {
        LEManager.OnLanguageChanged -= OnLanguageChanged;
    }

    private void OnLanguageChanged()
    {

        // The state is inferred from the size: only a size equal to expandedSizeDelta (Vector2 ==
        // compares approximately) counts as expanded; any other size gets the "more results"
        // label.
        if(scrollRect.sizeDelta == expandedSizeDelta)
        {
            buttonName.text = LEManager.Get(LessResultsTranslationText, false);
        }
        else
        {
            buttonName.text = LEManager.Get(MoreResultsTranslationText, false);
        }
    }

    public void Expand()
    {
        scrollRect.anchoredPosition = expandedAnchoredPosition;
        scrollRect.sizeDelta = expandedSizeDelta;
        buttonName.text = LEManager.Get(LessResultsTranslationText, false);
    }
    public void Reduce()
    {
        scrollRect.anchoredPosition = normalAnchoredPosition;
        scrollRect.sizeDelta = normalSizeDelta;
        buttonName.text = LEManager.Get(MoreResultsTranslationText, false);
    }
}
