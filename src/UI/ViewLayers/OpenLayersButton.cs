using System;
using Gameplay.MapLayers;
using Gameplay.Units.Cursors;
using GameInput;
using ScriptableObjectScripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Zenject;

namespace UI.ViewLayers
{
    public class OpenLayersButton: InteractableButton, IDisposable, ILayersHandler
    {
        [SerializeField] private Button openCloseButton;
        [SerializeField] private Transform circleTopBackground;
        [SerializeField] private GameObject groupButtonParent;

        public Button Button { get => openCloseButton;}
        public bool IsMenuOpened => Selected;
        public ViewLayersController ViewLayersController { get; private set; }
        public SignalBus SignalBus { get; private set; }
        
        public Action<ViewLayerGroup, bool> OnGroupButtonClicked;
        private ViewLayerGroupButton[] _groupButtons;
        
        public void Construct(ViewLayersController layersController, SignalBus signalBus)
        {
            SignalBus = signalBus;
            ViewLayersController = layersController;
            
            SetupButtons();
        }
        public void Dispose()
        {
            foreach (var groupButton in _groupButtons)
            {
                groupButton.OnGroupButtonClicked -= InvokeGroupButtonClickedEvent;
            }
        }
        
        internal override void Select()
        {
            base.Select();
            groupButtonParent.SetActive(true);

            if (CursorsManager.CurrentCursor is SquadCursor)
            {
                return;
            }
            
            CursorsManager.SelectDefaultCursor();
        }
        internal override void UnSelect()
        {
            base.UnSelect();
            groupButtonParent.SetActive(false);
        }

        public void SetStatusToGroupButtons(ViewLayersData viewLayersData)
        {
            foreach (var groupButton in _groupButtons)
            {
                groupButton.SetButtonStatus(viewLayersData.IsLayerGroupActive(groupButton.ViewLayerGroupId));
            }
        }

        public ViewLayerGroupButton GetButton(ViewLayerGroupId viewLayerGroupId)
        {
            foreach (var grouButton in _groupButtons)
            {
                if (grouButton.ViewLayerGroupId == viewLayerGroupId)
                {
                    return grouButton;
                }
            }
            
            #if UNITY_EDITOR
            Debug.LogWarning($"View layer group button: {viewLayerGroupId} Doesn't exist!");
            #endif
            
            return null;
        }

        private void SetupButtons()
        {
            _groupButtons = new ViewLayerGroupButton[ViewLayersController.ViewLayerGroups.Length];

            for (int i = _groupButtons.Length - 1; i >= 0; i--)
            {
                ViewLayerGroup viewLayerGroup = ViewLayersController.ViewLayerGroups[i];
                _groupButtons[i] = Instantiate(viewLayerGroup.GroupButtonPrefab, groupButtonParent.transform);
                _groupButtons[i].Construct(this, viewLayerGroup);
                _groupButtons[i].OnGroupButtonClicked += InvokeGroupButtonClickedEvent;
            }

            circleTopBackground.SetSiblingIndex(0);
        }
        
        private void InvokeGroupButtonClickedEvent(ViewLayerGroup group, bool status)
        {
            OnGroupButtonClicked?.Invoke(group, status);
        }
    }
}
