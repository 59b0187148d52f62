/*
 * Holds a button's label, the translation key it came from, and its click action.
 */
using System;

namespace DecisionPopup
{
    public class PopupButtonSettings
    {
        public string BtnText { get; private set; }
        public string TextKeyId { get; private set; }
        public Action ActionOnClick { get; private set; }

        /// <summary>
        /// The translation is looked up once, here; a later change of language does not update
        /// BtnText.
        /// </summary>
        public PopupButtonSettings(string translationId, Action actionOnClick)
        {
            TextKeyId = translationId;
            BtnText = TranslationHelper.GetTranslation(translationId);
            ActionOnClick = actionOnClick;
        }

        public PopupButtonSettings()
        {
        }

        /// <summary>
        /// Sets a literal label and clears the key, so TextKeyId no longer points to a translation
        /// for this text.
        /// </summary>
        public void SetText(string text)
        {
            BtnText = text;
            TextKeyId = "";
        }

        public void SetAction(Action action)
        {
            ActionOnClick = action;
        }
    }
}
