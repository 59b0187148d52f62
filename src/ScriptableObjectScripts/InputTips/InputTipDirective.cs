/*
 * Builds the data for an on-screen input tip from a ScriptableObject: a localized name, fixed
 * keys, and for each configured Rewired action the mouse button and keyboard combinations bound to
 * it for player 0. GetAggregatedDirective resolves the player and calls GetAggregatedRewiredInfo
 * once per action, in configured order; that method gathers the action's button maps and sorts
 * them by controller type. Bindings are read at call time, so calling again after a rebind picks
 * up the new keys.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace ScriptableObjectScripts.InputTips
{
    [CreateAssetMenu(fileName = "InputTipDirective", menuName = "ScriptableObject/InputTip/InputTipDirective")]
    public class InputTipDirective : ScriptableObject
    {
        [SerializeField] private string nameKey;
        [SerializeField] private KeyCode[] constantButtons;
        [SerializeField] private RewiredActionToSelect[] rewiredActions;

        /// <summary>
        /// Only the first Rewired player, id 0, is queried.
        /// </summary>
        private const int PlayerId = 0;

        public AggregatedDirective GetAggregatedDirective()
        {
            Player rewiredPlayer = ReInput.players.GetPlayer(PlayerId);
            List<AggregatedRewiredInfo> aggregatedRewiredInfos = new List<AggregatedRewiredInfo>();

            foreach (RewiredActionToSelect rewiredAction in rewiredActions)
            {
                aggregatedRewiredInfos.Add(GetAggregatedRewiredInfo(rewiredPlayer, rewiredAction));
            }

            // ConstantKeys shares the serialized array rather than copying it, so a caller that
            // changes it changes the loaded asset.
            return new AggregatedDirective 
            {
                Name = Language.LEManager.Get(nameKey, false),
                ConstantKeys = constantButtons,
                RewiredActions = aggregatedRewiredInfos.ToArray()
            };
        }
        
        private AggregatedRewiredInfo GetAggregatedRewiredInfo(Player player, RewiredActionToSelect actionToSelect)
        {
            List<ActionElementMap> rewiredActionMaps = new List<ActionElementMap>();
            // Looks the action up by the enum value's name, so each RebindingActionNames member
            // must exactly match a Rewired action name.
            player.controllers.maps.GetButtonMapsWithAction(actionToSelect.ActionName.ToString(), true, rewiredActionMaps);

            KeyCode mouseKeyCode = KeyCode.None;
            List<KeyCombinationInfo> keyboardInfos = new List<KeyCombinationInfo>();

            for (int i = 0; i < rewiredActionMaps.Count; i++)
            {
                ActionElementMap actionElementMap = rewiredActionMaps[i];

                if (actionElementMap.controllerMap.controllerType == ControllerType.Mouse)
                {
                    // Mouse element names are matched by lowercase substring, and each later check
                    // overrides the earlier ones, across all mouse maps too, so the last match
                    // wins: a map whose name contains "left" followed by one containing "right"
                    // yields Mouse1. A name with none of these words keeps the previous value, and
                    // only one mouse key is kept per action.
                    mouseKeyCode = actionElementMap.elementIdentifierName.ToLower().Contains("left") ? KeyCode.Mouse0 : mouseKeyCode;
                    mouseKeyCode = actionElementMap.elementIdentifierName.ToLower().Contains("right") ? KeyCode.Mouse1 : mouseKeyCode;
                    mouseKeyCode = actionElementMap.elementIdentifierName.ToLower().Contains("mouse button 3") ? KeyCode.Mouse3 : mouseKeyCode;
                    mouseKeyCode = actionElementMap.elementIdentifierName.ToLower().Contains("mouse button 4") ? KeyCode.Mouse4 : mouseKeyCode;
                    mouseKeyCode = actionElementMap.elementIdentifierName.ToLower().Contains("mouse button 5") ? KeyCode.Mouse5 : mouseKeyCode;
                    mouseKeyCode = actionElementMap.elementIdentifierName.ToLower().Contains("mouse button 6") ? KeyCode.Mouse6 : mouseKeyCode;
                }

                // A map has a single controller type, so it reaches at most one of the two
                // branches; every keyboard map adds its own entry, so several bindings all appear.
                if (actionElementMap.controllerMap.controllerType == ControllerType.Keyboard)
                {
                    // Each modifier flag is tested separately, so a Ctrl+Shift binding sets both
                    // UseControl and UseShift.
                    var keyCombination = new KeyCombinationInfo
                    {
                        Key = actionElementMap.keyCode,
                        UseControl = Keyboard.ModifierKeyFlagsContain(actionElementMap.modifierKeyFlags, ModifierKey.Control),
                        UseShift = Keyboard.ModifierKeyFlagsContain(actionElementMap.modifierKeyFlags, ModifierKey.Shift),
                        UseAlt = Keyboard.ModifierKeyFlagsContain(actionElementMap.modifierKeyFlags, ModifierKey.Alt)
                    };
                    
                    keyboardInfos.Add(keyCombination);
                }
            }

            // UseMouse and UseKeyboard only record whether anything was found; the four display
            // flags are copied unchanged from the serialized action settings.
            return new AggregatedRewiredInfo
            {
                UseMouse = mouseKeyCode != KeyCode.None,
                MouseCode = mouseKeyCode,
                UseKeyboard = keyboardInfos.Count > 0,
                KeyCombinationInfos = keyboardInfos.ToArray(),
                IsTwoButtonsDirective = actionToSelect.IsTwoButtonsDirective,
                ShouldShowRotateMouse = actionToSelect.ShouldShowRotateMouse,
                ShouldShowPlaceMany = actionToSelect.ShouldShowPlaceMany,
                ShouldShowSelectArea = actionToSelect.ShouldShowSelectArea
            };

        }
    }
    
    /// <summary>
    /// One keyboard binding: a key plus the modifiers that must be held with it.
    /// </summary>
    public class KeyCombinationInfo
    {
        public KeyCode Key;
        public bool UseControl;
        public bool UseShift;
        public bool UseAlt;
    }
    
    /// <summary>
    /// Data class for serializing.
    /// To get rewired actions made it this way - to provide safety (no need to directly input strings)
    /// </summary>
    [Serializable]
    public class RewiredActionToSelect
    {
        public RebindingActionNames ActionName;
        public bool IsTwoButtonsDirective;
        public bool ShouldShowRotateMouse;
        public bool ShouldShowPlaceMany;
        public bool ShouldShowSelectArea;
    }
}
