/*
 * Keeps a radio button label in the current language and switches its text by whether any
 * broadcast transmission is unlocked. The label refreshes on Awake, on each language change and on
 * each content state change; both subscriptions are removed in OnDestroy.
 */
using System.Linq;
using Language;
using TMPro;
using TransmissionSystem;
using UnityEngine;
using static SaveHandler;

[RequireComponent(typeof(TextMeshProUGUI))]
public class RadioBtnText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI label;

    private void Awake()
    {
        LEManager.OnLanguageChanged += UpdateLabel;
        SaveData.ContentStateController.OnContentStateChanged += CheckIsTransmissionUnlocked;
        UpdateLabel();
    }

    private void OnDestroy()
    {
        LEManager.OnLanguageChanged -= UpdateLabel;
        SaveData.ContentStateController.OnContentStateChanged -= CheckIsTransmissionUnlocked;
    }

    private void CheckIsTransmissionUnlocked(ContentState contentState)
    {
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        // True as soon as one broadcast id is unlocked in the saved content state. With no ids,
        // Any returns false and the log label is used.
        bool isTransUnlocked = TransmissionManager.GetBroadcastIds()
            .Any(t => SaveData.ContentStateController.IsContentUnlocked(t));
        
        SetLabelTranslationKey(isTransUnlocked 
            ? "StaticTranslate.PushToTalk" 
            : "Code.transmissionCanvas.ratioBtn.transmissionLog");
    }

    private void SetLabelTranslationKey(string translationKey)
    {
        label.text = LEManager.Get(translationKey);
    }
}
