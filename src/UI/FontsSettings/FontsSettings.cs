/*
 * Editor-created asset holding a default font, a font for Chinese text and an integer size offset
 * for it, exposed through read-only properties.
 */
using TMPro;
using UnityEngine;

namespace UI.FontsSettings
{
    [CreateAssetMenu]
    public class FontsSettings : ScriptableObject
    {
        [SerializeField]
        private TMP_FontAsset defaultFont;
        [SerializeField]
        private TMP_FontAsset chineseFont;
        [SerializeField]
        private int chineseFontSizeOffset;

        public TMP_FontAsset DefaultFont => defaultFont;
        public TMP_FontAsset ChineseFont => chineseFont;
        public int ChineseFontSizeOffset => chineseFontSizeOffset;
    }
}
