using System.Collections.Generic;
using System.Text.RegularExpressions;
using Language;
using Rewired;

namespace GameInput
{
    /// <summary>
    /// Replaces {{Keybinding_Action}} tokens in text with the player's bound key names in brackets.
    /// </summary>
    public static class ControlsDescriptionReplacer
    {
        private static readonly Regex _regex = new("{{Keybinding_(.*?)}}");
        private const int PlayerId = 0;
        /// <summary>
        /// Resolved once in the static initializer, so Rewired must be ready before the first use
        /// of this class.
        /// </summary>
        private static Player _player = ReInput.players.GetPlayer(PlayerId);

        public static string CheckAndReplaceControlsDescription(string translatedText)
        {
            // Trim only removes the outer braces; the Keybinding_ prefix is stripped on the next
            // line.
            char[] charsToTrim = {'{', '}'}; // we have to remove it in if case at first word
            MatchCollection matchControlsCollection = _regex.Matches(translatedText);
            for (int i = 0; i < matchControlsCollection.Count; i++)
            {
                string control = matchControlsCollection[i].Value.Trim(charsToTrim);
                control = control.Replace("Keybinding_", "");
                var controlMap = _player.controllers.maps.GetFirstAxisMapWithAction(control);
                if (controlMap != null) // check if is an axis control first
                {
                    string keyboardName = controlMap.elementIdentifierName;
                    string keyboardNameKey = "Code.keyBindings.buttonName." + keyboardName.Replace(" ", "");
                    string translatedKeyboardName = LEManager.Get(keyboardNameKey);

                    // LEManager returning the key itself means there is no translation, so the raw
                    // element name is used.
                    if (translatedKeyboardName == keyboardNameKey)
                    {
                        // Replaces only the first remaining token. Matches are handled in order,
                        // so each pass fills the next token.
                        translatedText = _regex.Replace(translatedText, "[" + keyboardName + "]", 1);
                    }
                    else
                    {
                        translatedText = _regex.Replace(translatedText, "[" + translatedKeyboardName + "]", 1);
                    }
                }
                else // if is not an axis, then search for a button
                {
                    List<ActionElementMap> controlButtonsMap = new List<ActionElementMap>();
                    // multiple bindings for the same action can be performed atm only by the keyboard (because xbox and ps have more restricted inputs)
                    // if in the future we add non keyboard inputs, we could check here the controller type and collect each relative mapping
                    _player.controllers.maps.GetButtonMapsWithAction(control, true, controlButtonsMap);
                    string finalKeyboardName = "";
                    for (int j = 0; j < controlButtonsMap.Count; j++)
                    {
                        controlMap = controlButtonsMap[j];
                        string keyboardName = controlMap.elementIdentifierName;
                        string keyboardNameKey = "Code.keyBindings.buttonName." + keyboardName.Replace(" ", "");
                        string translatedKeyboardName = LEManager.Get(keyboardNameKey);
                        if (translatedKeyboardName == keyboardNameKey)
                        {
                            finalKeyboardName += keyboardName;
                        }
                        else
                        {
                            finalKeyboardName += translatedKeyboardName;
                        }

                        if (j < controlButtonsMap.Count - 1)
                        {
                            finalKeyboardName += ", ";
                        }
                    }

                    // With no button bindings this writes an empty "[]".
                    translatedText = _regex.Replace(translatedText, "[" + finalKeyboardName + "]", 1);
                }
            }

            return translatedText;
        }
    }
}
