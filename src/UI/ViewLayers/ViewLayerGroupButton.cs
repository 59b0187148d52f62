/*
 * A toggle button for one view layer group. A click flips its on/off state, recolours the icon and
 * background, resets the cursor to the default unless a squad cursor is active, and raises
 * OnGroupButtonClicked with the group and the new state. Hover highlighting applies only while the
 * button is off, and Update re-applies it when the pointer is still inside but the highlight flag
 * has been cleared. Construct must run before use, because it wires the click and pointer events
 * and sets the starting state.
 */
using System;
using Gameplay.Units.Cursors;
using ScriptableObjectScripts.UI;
using UI.Tooltips;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameInput;

namespace UI.ViewLayers
{
    public class ViewLayerGroupButton : MonoBehaviour
    {
        public ViewLayerGroupId ViewLayerGroupId => _viewLayerGroup.ViewLayerGroupId;
        public Button Button => button;
        public Action<ViewLayerGroup, bool> OnGroupButtonClicked;
        
        [SerializeField] private Image icon;
        [SerializeField] private Image background;
        [SerializeField] private Button button;
        [SerializeField] private TooltipTriggerUI tooltip;
        
        [SerializeField] private Color onColor;
        [SerializeField] private Color onMouseColor;
        [SerializeField] private Color onMouseIconColor;
        [SerializeField] private Color offColor;
        
        [SerializeField] protected EventTriggerComponent eventTrigger;
        
        protected ILayersHandler _layersHandler;
        protected bool _isSelected;
        
        private ViewLayerGroup _viewLayerGroup;
        private bool _isBlocked;
        private bool _isPointerEnter;
        private bool _isHighlighted;

        /// <summary>
        /// The starting state comes from the group's ShouldBeActiveOnStart and is set through
        /// SetButtonStatus, so the colours match it.
        /// </summary>
        public virtual void Construct(ILayersHandler layersHandler, ViewLayerGroup viewLayerGroup)
        {
            _layersHandler = layersHandler;
            _viewLayerGroup = viewLayerGroup;
            
            icon.sprite = viewLayerGroup.GroupIcon;
            tooltip.SetId(viewLayerGroup.TooltipKey);
            button.onClick.AddListener(HandleButtonClick);
            SetButtonStatus(viewLayerGroup.ShouldBeActiveOnStart);
            eventTrigger.OnPointerEnterAction += HandleOnPointerEnter;
            eventTrigger.OnPointerExitAction += HandleOnPointerExit;
        }
        
        protected virtual void HandleOnPointerEnter(PointerEventData eventData)
        {
            _isPointerEnter = true;

            if (_isSelected == false)
            {
                Highlight();
            }
        }

        protected virtual void HandleOnPointerExit(PointerEventData eventData)
        {
            _isPointerEnter = false;
            
            if (_isSelected == false)
            {
                Unhighlight();
            }
        }

        private void Update()
        {
            // Sometimes OnPointerEnter or OnPointerExit method don't work correctly the highlighting is false when the cursor is on the button so this code fixed this problem
            if (_isPointerEnter && _isSelected == false && _isHighlighted == false)
            {
                Highlight();
            }
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(HandleButtonClick);

            // Unity's bool check on eventTrigger skips unsubscribing when that component is
            // missing or already destroyed.
            if (eventTrigger)
            {
                eventTrigger.OnPointerEnterAction -= HandleOnPointerEnter;
                eventTrigger.OnPointerExitAction -= HandleOnPointerExit;
            }
        }

        public void SetButtonStatus(bool status)
        {
            _isSelected = status;
            SetupColor();
        }

        protected virtual void HandleButtonClick()
        {
            if (_isBlocked)
            {
                return;
            }
            
            // Listeners of OnGroupButtonClicked receive this toggled value, which is the state
            // after the click.
            _isSelected = _isSelected == false;
            SetupColor();
            
            if ((CursorsManager.CurrentCursor is SquadCursor) == false)
            {
                CursorsManager.SelectDefaultCursor();
            }
            
            OnGroupButtonClicked?.Invoke(_viewLayerGroup, _isSelected);
        }

        private void SetupColor()
        {
            // When the button is on, the background becomes offColor and the icon onColor; when it
            // is off, only the icon changes, to onMouseColor, and the background keeps whatever
            // colour it had.
            if (_isSelected)
            {
                background.color = _isSelected ? offColor : onMouseColor;
            }

            icon.color = _isSelected ? onColor : onMouseColor;
            // Clearing the flag lets Update re-highlight on the next frame, so turning the button
            // off while the pointer is still over it brings back the hover colours.
            _isHighlighted = false;
        }
        
        protected virtual void Highlight()
        {
            icon.color = onMouseIconColor;
            background.color = onMouseColor;
            _isHighlighted = true;
        }

        protected virtual void Unhighlight()
        {
            // Gives the resting off look: an onMouseColor icon on an offColor background.
            icon.color = onMouseColor;
            background.color = offColor;
            _isHighlighted = false;
        }
    }
}
