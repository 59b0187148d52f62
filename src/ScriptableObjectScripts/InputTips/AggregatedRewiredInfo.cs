/*
 * Describes how one Rewired action appears in input tips: its mouse or keyboard bindings, and
 * which extra mouse hints apply.
 */
using Rewired;
using UnityEngine;

namespace ScriptableObjectScripts.InputTips
{
    public class AggregatedRewiredInfo
    {
        public bool UseMouse;
        public KeyCode MouseCode;
        public bool UseKeyboard;
        public KeyCombinationInfo[] KeyCombinationInfos;
        public bool IsTwoButtonsDirective;
        public bool ShouldShowRotateMouse;
        public bool ShouldShowPlaceMany;
        public bool ShouldShowSelectArea;
        /// <summary>
        /// True only for keyboard-only actions that need a mouse hint, for example UseKeyboard with
        /// ShouldShowPlaceMany set and UseMouse not set.
        /// </summary>
        public bool ShouldShowAdditionalMouse => !UseMouse && UseKeyboard && (ShouldShowRotateMouse || ShouldShowPlaceMany || ShouldShowSelectArea);
    }
}
