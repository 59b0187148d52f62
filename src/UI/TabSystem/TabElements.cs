/*
 * One tab of a tab bar, set up in the inspector: a button, the panel it opens and a container. On
 * a click it first lets the owning TabSystem close the other tabs, then shows its panel as the
 * button's selection allows. ChangePanelState lets code open or close the tab and keeps the panel
 * and the button selection in step.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.TabSystem
{
    [Serializable]
    public class TabElements
    {
        [SerializeField] private InteractableButton interactableButton;
        [SerializeField] private GameObject panelToChangeState;
        [SerializeField] private Transform containerObject;

        private TabSystem _tabSystem;
        public Transform Container => containerObject;
        public GameObject PanelToChangeState => panelToChangeState;
        public bool PanelState => panelToChangeState.activeInHierarchy;

        public InteractableButton InteractableButton => interactableButton;
        
        /// <summary>
        /// Must be called once; a second call would attach the click handler again. A null
        /// tabSystem leaves the other tabs untouched on click.
        /// </summary>
        public void Init(TabSystem tabSystem = null)
        {
            _tabSystem = tabSystem;
            AssignOnClickAction();
        }

        private void AssignOnClickAction()
        {
            interactableButton.EventTriggerComponent.OnPointerClickAction += OnPointerClickAction;
        }

        private void OnPointerClickAction(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (_tabSystem != null)
            {
                _tabSystem.CheckIfHideInactivePanels(this);
            }      
            
            // Buttons that cannot be unselected always open the panel; buttons that can open it
            // only while selected, so a second click on such a button closes the panel.
            panelToChangeState.SetActive(interactableButton.AllowUnselecting == false || interactableButton.Selected);
        }

        public void ChangePanelState(bool state)
        {
            panelToChangeState.SetActive(state);
            if (state)
            {
                interactableButton.Select();
            }
            else
            {
                interactableButton.UnSelect();
            }
        }
    }
}
