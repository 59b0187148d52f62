/*
 * Swaps the font of every TextMeshPro label in the scene, including inactive ones, when the
 * language changes or the game starts. Simplified Chinese gets its own font and a size offset, and
 * every other language gets the default font. The offset is taken back when leaving Chinese,
 * tracked through the last language code.
 */
using System.Collections.Generic;
using UI.FontsSettings;
using UnityEngine;
using ZenjectExtensions.Installers;

namespace UITools
{
    public class FontReplacer : MonoBehaviour
    {
        [SerializeField]
        private FontsSettings fontsSettings;
        
        [Zenject.Inject]
        private Language.LEManager _leManager;
        
        private List<TMPro.TextMeshProUGUI> _textLabels;

        private string _lastLangCode;

        private void Start()
        {
            Language.LEManager.OnLanguageChanged += ReplaceFontText;
            GameInitializer.OnGameStart += ReplaceFontText;
            // The starting language is recorded so that the first switch knows whether to undo the
            // Chinese size offset.
            _lastLangCode = _leManager.CurrentLocSet;
        }

        private void OnDestroy()
        {
            Language.LEManager.OnLanguageChanged -= ReplaceFontText;
            GameInitializer.OnGameStart -= ReplaceFontText;
        }

        private void ReplaceFontText()
        {
            ReplaceFontByLanguageCode(_leManager.CurrentLocSet);
        }

        private void ReplaceFontByLanguageCode(string languageCode)
        {
            // With an offset of 2, a size-20 label becomes 22 on switching to "zh-CN" and returns
            // to 20 on switching back. The subtraction only happens when the previous code was
            // "zh-CN".
            if (languageCode == "zh-CN")
                ChangeFontTextMeshProLabels(fontsSettings.ChineseFont, fontsSettings.ChineseFontSizeOffset);
            else
                ChangeFontTextMeshProLabels(fontsSettings.DefaultFont, _lastLangCode == "zh-CN" ? -fontsSettings.ChineseFontSizeOffset : 0);
            
            _lastLangCode = languageCode;
        }

        private void ChangeFontTextMeshProLabels(TMPro.TMP_FontAsset font, int offset)
        {
            // The labels are searched again on every call, so labels created after Start are
            // included.
            _textLabels = SceneComponentsFinder.GetObjectsWithComponent<TMPro.TextMeshProUGUI>(includeInactive: true);

            foreach (var label in _textLabels)
            {
                // Only labels not already on the target font are changed, so repeated calls do not
                // add the offset twice.
                if (label.font != font)
                {
                    label.font = font;
                    label.fontSize += offset;
                }
            }
        }
    }
}
