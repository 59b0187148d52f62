/*
 * A two-state toggle button whose pressed flag stands for one of two group stance ids. Setup syncs
 * the flag from outside state, and a click flips it and notifies OnSwitcherChanged subscribers.
 * Every change re-applies the matching material to both the frame and the icon, and the matching
 * tooltip key.
 */
using System;
using Gameplay.Units;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Buttons
{
    public class StancesSwitcher : MonoBehaviour
    {
        public Action<StancesSwitcher> OnSwitcherChanged;
        
        [SerializeField] private Button button;
        [SerializeField] private TooltipTriggerUI tooltipTriggerUI;
        [SerializeField] private GroupStanceId stanceOnPressed;
        [SerializeField] private GroupStanceId stanceOnUnpressed;
        [SerializeField] private Image backgroundFrame;
        [SerializeField] private Image icon;
        [SerializeField] private Material pressedMaterial;
        [SerializeField] private Material unpressedMaterial;
        [SerializeField] private string pressedTooltipKey;
        [SerializeField] private string unpressedTooltipKey;
        
        private bool _isPressed;

        public GroupStanceId StanceOnPressed => stanceOnPressed;
        public GroupStanceId StanceOnUnpressed => stanceOnUnpressed;

        private void Awake()
        {
            button.onClick.AddListener(HandleOnClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(HandleOnClick);
        }

        /// <summary>
        /// If id equals stanceOnPressed, state maps straight onto the pressed flag. If it equals
        /// stanceOnUnpressed, the flag takes the inverse, so Setup(unpressedId, true) leaves the
        /// button unpressed. An id matching neither leaves everything unchanged. If both serialized
        /// ids were the same, the second branch runs last and the flag ends as !state.
        /// </summary>
        public void Setup(GroupStanceId id, bool state)
        {
            if (id == stanceOnPressed) {
                _isPressed = state; 
                UpdateSwitcherColor();
                UpdateTooltipText();
            }

            if (id == stanceOnUnpressed) {
                _isPressed = !state;
                UpdateSwitcherColor();
                UpdateTooltipText();
            }
        }

        /// <summary>
        /// True while the pressed-side stance is the active one. GetSecondStanceState always
        /// returns the opposite.
        /// </summary>
        public bool GetFistStanceState()
        {
            return _isPressed;
        }
        public bool GetSecondStanceState()
        {
            return !_isPressed;
        }

        /// <summary>
        /// Only user clicks raise OnSwitcherChanged. Setup refreshes the visuals without notifying
        /// anyone.
        /// </summary>
        private void HandleOnClick()
        {
            _isPressed = !_isPressed;
            UpdateSwitcherColor();
            UpdateTooltipText();
            
            OnSwitcherChanged?.Invoke(this);
        }

        private void UpdateSwitcherColor()
        {
            backgroundFrame.material = _isPressed ? pressedMaterial : unpressedMaterial;
            icon.material = _isPressed ? pressedMaterial : unpressedMaterial;
        }
        private void UpdateTooltipText()
        {
            tooltipTriggerUI.SetId(_isPressed ? pressedTooltipKey : unpressedTooltipKey);
            tooltipTriggerUI.RefreshIfDisplayed();
        }
    }
}
