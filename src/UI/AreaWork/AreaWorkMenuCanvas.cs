/*
 * Builds and drives the area-work menu: on Init it spawns a toggle button and an options panel
 * under this canvas, registers the panel with the window animator, hides it and creates one cursor
 * that the panel later hands to its gather buttons. Clicking the button hides the building and
 * citizens menus and toggles the panel. Showing passes the cursor to the panel and raises
 * OnSetEnabled(true), and hiding raises it with false. Cursor selection swaps the system cursor
 * image, and deselection resets the button's material and active state. AreaWorkButton and the
 * panel stay null until Init has spawned them, so the other methods depend on it running first.
 */
using Controllers;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using System;
using UI.AreaWork;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.AreaWork
{
    public class AreaWorkMenuCanvas : HiddenUIObject
    {
        [Inject] private AreaWorkController _areaWorkController;
        [Inject] private AreaWorkObjectsSelector _areaWorkObjectsSelector;
        [Inject] private Data.Resorces.ResourcesDataContainer _resourcesDataContainer;
        [Inject] private BuildingMenuCanvas _buildingMenu;
        [Inject] private CitizensPanelCanvas _citizensPanelCanvas;
        [Inject] private InputTipsController _inputTipsController;
        [Inject] private SignalBus _signalBus;

        [SerializeField] private AreaWorkMenuView areaWorkMenuView;
        [SerializeField] private ComplexWindowAnimator complexWindowAnimator;
        private AreaWorkCursor _cursor;
        public AreaWorkButton AreaWorkButton { get; private set; }
        private AreaWorkOptionsPanel _areaWorkOptionsPanel;
        /// <summary>
        /// Raised with true when the panel is shown and false when it is hidden, including the hide
        /// done during spawning.
        /// </summary>
        public Action<bool> OnSetEnabled;
        /// <summary>
        /// Called by the options panel when its close button or any gather button is clicked; it
        /// hides the panel and sets the button's active state back to false.
        /// </summary>
        public void CloseAreaWorkMenu()
        {
            HideExpandablePanel();
            AreaWorkButton.SetActiveState(false);
        }

        protected override void Init()
        {
            base.Init();
            SpawnUIElements();
        }



        private void ShowExpandablePanel(AreaWorkCursor areaWorkCursor)
        {
            _areaWorkOptionsPanel.gameObject.SetActive(true);
            _areaWorkOptionsPanel.SetCursor(areaWorkCursor);
            complexWindowAnimator.MakeShowAnim();
            OnSetEnabled?.Invoke(true);
        }

        private void HideExpandablePanel()
        {
            _areaWorkOptionsPanel.gameObject.SetActive(false);
            OnSetEnabled?.Invoke(false);
        }

        private void ChangeExpandablePanelState(AreaWorkCursor areaWorkCursor)
        {
            // The button's active state is synced twice, once to the old visibility and once to
            // the new. For example, with the panel hidden the button is set false, the panel is
            // shown, and then the button is set true.
            OnChangeVisibility(_areaWorkOptionsPanel.gameObject.activeInHierarchy);
            if (_areaWorkOptionsPanel.gameObject.activeInHierarchy)
                HideExpandablePanel();
            else
                ShowExpandablePanel(areaWorkCursor);
            OnChangeVisibility(_areaWorkOptionsPanel.gameObject.activeInHierarchy);

            // Only a panel that ends up hidden gets the button highlight; a freshly opened panel
            // does not.
            if (!_areaWorkOptionsPanel.gameObject.activeInHierarchy)
                AreaWorkButton.Highlight();
        }


        private void SpawnUIElements()
        {
            // The button prefab comes from the view and is parented to this canvas; its click
            // toggles the options panel.
            AreaWorkButton = Instantiate(areaWorkMenuView.AreaWork, transform).GetComponent<AreaWorkButton>();
            AreaWorkButton.Button.onClick.AddListener(OnClickAreaWork);

            _areaWorkOptionsPanel = Instantiate(areaWorkMenuView.OptionsPanel, transform).GetComponent<AreaWorkOptionsPanel>();
            // The panel needs this canvas so its buttons can close the menu, and it needs the
            // signal bus to pass on to the gather buttons.
            _areaWorkOptionsPanel.Init(this, _signalBus);

            // Registering the panel's canvas group lets MakeShowAnim animate the panel when it is
            // shown.
            complexWindowAnimator.AddCanvasGroup(_areaWorkOptionsPanel.CanvasGroup);

            // The panel starts hidden, which also raises OnSetEnabled(false) once.
            HideExpandablePanel();

            CreateCursor();
        }

        private void CreateCursor()
        {
            // A single cursor, built with a null first argument, is created here and reused on
            // every show of the panel.
            _cursor = new AreaWorkCursor(null, _areaWorkController,
                _areaWorkObjectsSelector, _resourcesDataContainer, _inputTipsController);
            _cursor.OnSelect += OnCursorSelected;
            _cursor.OnDeselect += DeactivateAreaWorkButton;
        }

        private void OnClickAreaWork()
        {
            _buildingMenu.HideBuildingMenu();
            _citizensPanelCanvas.HidePeoplePanel();
            ChangeExpandablePanelState(_cursor);
        }

        /// <summary>
        /// A hotspot of Vector2.zero puts the click point at the top-left corner of the cursor
        /// texture.
        /// </summary>
        void OnCursorSelected() => Cursor.SetCursor(areaWorkMenuView.AreaWorkCursor, Vector2.zero, CursorMode.Auto);

        void DeactivateAreaWorkButton()
        {
            // On deselect, the inactive material is applied and the active state is cleared, but
            // the panel's visibility is left as it is.
            AreaWorkButton.SetMaterial(areaWorkMenuView.InactiveMaterial);
            OnChangeVisibility(false);
        }
        private void OnChangeVisibility(bool visibility)
        {
            AreaWorkButton.SetActiveState(visibility);
        }
    }
}
