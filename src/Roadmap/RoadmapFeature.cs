/*
 * Drives the look of one roadmap entry in two states. SetRevealed fills the text and icon from a
 * feature's data, switches all three images to the revealed material and colours the border by
 * whether the feature is done. SetDefault shows a fixed placeholder key with the default border
 * colour. The last key shown is kept so that UpdateText can translate it again after a language
 * change.
 */
using Language;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Roadmap
{
    public class RoadmapFeature : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text = null;
        [SerializeField] private Image iconImage = null;
        [SerializeField] private Image borderImage = null;
        [SerializeField] private Image borderIconImage = null;
        [SerializeField] private Color revealedColor;
        [SerializeField] private Color defaultColor;
        [SerializeField] private Material revealedMaterial = null;

        /// <summary>
        /// Key last passed to SetText; it stays null until SetRevealed or SetDefault has run.
        /// </summary>
        private string _translationKeyId;
    
        public void SetRevealed(RoadmapConfig.FeatureData data)
        {
            SetText(data.translationKey);
            SetIcon(data.iconSprite);
        
            borderImage.material = revealedMaterial;
            borderIconImage.material = revealedMaterial;
            iconImage.material = revealedMaterial;

            SetIconColor(Color.white);
            // Finished features get the revealedColor border, while unfinished ones that are
            // revealed keep a plain white border.
            if (data.isDone) SetBorderColor(revealedColor);
            else SetBorderColor(Color.white);
        }

        public void SetDefault()
        {
            SetText("StaticTranslate.Roadmap.content.default");
            SetBorderColor(defaultColor);
        }

        private void SetText(string keyId)
        {
            _translationKeyId = keyId;
            text.text = TranslationHelper.GetTranslation(keyId);
        }

        public void UpdateText()
        {
            // Returns early when nothing has been shown yet, because there is no key to translate.
            if(string.IsNullOrEmpty(_translationKeyId)) return;
            text.text = LEManager.Get(_translationKeyId);
        }

        private void SetBorderColor(Color color)
        {
            borderIconImage.color = color;
            borderImage.color = color;
        }

        private void SetIcon(Sprite sprite)
        {
            iconImage.sprite = sprite;
        }

        private void SetIconColor(Color color)
        {
            iconImage.color = color;
        }
    }
}
