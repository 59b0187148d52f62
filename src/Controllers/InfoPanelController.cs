/*
 * Manages the game's info panels as a singleton. At injection it instantiates each first-level and
 * second-level panel from a container asset under one parent, and afterwards only shows, swaps,
 * hides or closes those instances. At most one first panel and one second panel are current.
 * Showing a first panel closes the previous one, and closing the current first panel through
 * CloseCurrentPanel also closes the second. A block flag keeps newly shown panels inactive and
 * makes hiding only deactivate them, so lifting the block can bring them back; it also tracks one
 * highlighted structure.
 */
using System;
using System.Collections.Generic;
using Gameplay.MapLayers;
using Gameplay.Rebuilding;
using UI;
using UI.InfoPanels;
using UITools;
using UnityEngine;
using Data.Resorces;
using UI.InfoPanels.WorksPanels;
using UnityEngine.Assertions;
using Zenject;

namespace Controllers
{
    public class InfoPanelController : MonoBehaviourSingleton<InfoPanelController>
    {
        public BuildingMenuCanvas BuildingMenuCanvas { get; private set; }

        public const int DigitsToRoundFloat = 1;

        public SpecificPanelInfo CurrentDisplayedPanel { get; private set; }

        public event Action OnShowPanel;

        public SpecificPanelInfo CurrentSecondDisplayedPanel { get; private set; }

        public event Action OnShowSecondPanel;

        /// <summary>
        /// Raised with a panel that closed through its own close action, was hidden under the block
        /// or was replaced, and also when the UI layer or the controller is turned off. In those
        /// last two cases the argument is the current first panel, which may be null.
        /// </summary>
        public event Action<SpecificPanelInfo> OnCloseOrHidePanel;

        [SerializeField] private InfoPanelsContainer infoPanelsContainer = null;
        [SerializeField] private HiddenUIObject panelsParent = null;

        private Structure highlightedBuilding;
        private DiContainer _container;
        /// <summary>
        /// While true, shown panels are prepared but stay inactive, and HideAllPanels only
        /// deactivates panels instead of closing them.
        /// </summary>
        private bool _blockShowingInfoPanel;

        private readonly List<SpecificPanelInfo> _firstInfoPanels = new List<SpecificPanelInfo>();
        private readonly List<SpecificPanelInfo> _secondInfoPanels = new List<SpecificPanelInfo>();

        [Inject]
        public void Inject(BuildingMenuCanvas buildingMenuCanvas, ResourcesDataContainer resourcesDataContainer, DiContainer container)
        {
            BuildingMenuCanvas = buildingMenuCanvas;
            _container = container;
            // Panels must be spawned before the loop below, which gives each area work panel the
            // resources data container.
            SpawnInfoPanels();
            foreach (var panel in _firstInfoPanels)
            {
                if (panel is AreaWorkPanel areaWorkPanel)
                {
                    areaWorkPanel.ResourcesDataContainer = resourcesDataContainer;
                }
            }
        }

        public void BlockInfoPanels(bool state = true)
        {
            _blockShowingInfoPanel = state;
            // Unblocking reactivates current panels that were hidden under the block and plays
            // their show animation. The first panel rebuilds its layout and the second refreshes
            // its object. Blocking hides nothing that is already visible.
            if (!state && CurrentDisplayedPanel && !CurrentDisplayedPanel.gameObject.activeSelf)
            {
                CurrentDisplayedPanel.gameObject.SetActive(true);
                CurrentDisplayedPanel.RebuildLayout();
                CurrentDisplayedPanel.InfoPanelAnimator.MakeShowAnim();
            }

            if (!state && CurrentSecondDisplayedPanel && !CurrentSecondDisplayedPanel.gameObject.activeSelf)
            {
                CurrentSecondDisplayedPanel.gameObject.SetActive(true);
                CurrentSecondDisplayedPanel.RefreshCurrentObject();
                CurrentSecondDisplayedPanel.InfoPanelAnimator.MakeShowAnim();
            }
        }

        public HiddenUIObject GetInfoPanelsCanvas()
        {
            return panelsParent;
        }

        public void OnLayersUpdated(ViewLayersData viewLayersData)
        {
            bool isSpecificLayerActive = viewLayersData.IsSpecificLayerActive(SpecificViewLayerType.MainUILayer);
            panelsParent.gameObject.SetActive(isSpecificLayerActive);
            // With the main UI layer off, the whole parent is hidden and listeners are told about
            // the first panel, which still stays current.
            if (!isSpecificLayerActive)
            {
                OnCloseOrHidePanel?.Invoke(CurrentDisplayedPanel);
            }
        }

        private void SpawnInfoPanels()
        {
            for (var i = 0; i < infoPanelsContainer.FirstPanelsCount; i++)
            {
                var panel = Instantiate(infoPanelsContainer.GetFirstInfoPanelByIdx(i), panelsParent.transform);
                // Only first panels forward their close action to OnCloseOrHidePanel; on each
                // panel, injection runs before Init.
                panel.OnClosePanelAction += HandlePanelClose;
                _container.InjectGameObject(panel.gameObject);
                panel.Init();
                _firstInfoPanels.Add(panel);
            }

            for (var i = 0; i < infoPanelsContainer.SecondPanelsCount; i++)
            {
                var panel = Instantiate(infoPanelsContainer.GetSecondInfoPanelByIdx(i), panelsParent.transform);
                _container.InjectGameObject(panel.gameObject);
                panel.Init();
                _secondInfoPanels.Add(panel);
            }
        }

        private void HandlePanelClose(SpecificPanelInfo infoPanel)
        {
            OnCloseOrHidePanel?.Invoke(infoPanel);
        }

        public void ClearCurrentDisplayedPanel()
        {
        }

        public void CloseCurrentPanel(SpecificPanelInfo infoPanel)
        {
            // Closing the current first panel also closes the second. Otherwise only a matching
            // second panel is closed, and a panel that is not current is ignored.
            if (CurrentDisplayedPanel != null && infoPanel == CurrentDisplayedPanel)
            {
                CurrentDisplayedPanel.ClosePanel();
                CurrentDisplayedPanel = null;

                if (CurrentSecondDisplayedPanel != null)
                {
                    CurrentSecondDisplayedPanel.ClosePanel();
                    CurrentSecondDisplayedPanel = null;
                }
            }

            if (CurrentSecondDisplayedPanel != null && infoPanel == CurrentSecondDisplayedPanel)
            {
                CurrentSecondDisplayedPanel.ClosePanel();
                CurrentSecondDisplayedPanel = null;
            }
        }

        public void CloseCurrentPanel(InfoPanelType infoPanelType)
        {
            // Same rule as the overload above, matched by panel type instead of instance.
            if (CurrentDisplayedPanel != null && CurrentDisplayedPanel.panelType == infoPanelType)
            {
                CurrentDisplayedPanel.ClosePanel();
                CurrentDisplayedPanel = null;

                if (CurrentSecondDisplayedPanel != null)
                {
                    CurrentSecondDisplayedPanel.ClosePanel();
                    CurrentSecondDisplayedPanel = null;
                }
            }

            if (CurrentSecondDisplayedPanel != null && CurrentSecondDisplayedPanel.panelType == infoPanelType)
            {
                CurrentSecondDisplayedPanel.ClosePanel();
                CurrentSecondDisplayedPanel = null;
            }
        }

        public SpecificPanelInfo ShowInfoPanelType(InfoPanelType infoPanelType, Structure structure = null,
                Transform transformToCenterCam = null, bool showFirstInfoPanel = true)
        {
            SpecificPanelInfo panelPrefab = null;
            // Returns null when UIConfig turns info panels off; panelPrefab holds the spawned
            // instance from the chosen list, not a prefab.
            if (!UIConfig.Instance.showInfoPanels)
            {
                return null;
            }

            List<SpecificPanelInfo> panelList = showFirstInfoPanel ? _firstInfoPanels : _secondInfoPanels;

            for (var i = 0; i < panelList.Count; i++)
            {
                if (panelList[i].panelType == infoPanelType)
                {
                    panelPrefab = panelList[i];
                    break;
                }
            }

            // If no panel of that type exists, nothing is shown and null is returned.
            if (panelPrefab == null)
            {
                return null;
            }

            ShowPanel(panelPrefab, structure, transformToCenterCam, showFirstInfoPanel);
            return panelPrefab;
        }
        
        private void ShowPanel(SpecificPanelInfo newPanel, Structure newStructure,
                Transform transformToCenterCam = null, bool isFirst = true)
        {
            // The previous first panel is closed and reported, even if it is the panel being
            // shown, and the new one plays its show animation. A replaced second panel is closed
            // without the event or the animation.
            if (isFirst)
            {
                OnShowPanel?.Invoke();
                if (CurrentDisplayedPanel != null)
                {
                    CurrentDisplayedPanel.ClosePanel();
                    OnCloseOrHidePanel?.Invoke(CurrentDisplayedPanel);
                }

                CurrentDisplayedPanel = newPanel;
                CurrentDisplayedPanel.InfoPanelAnimator.MakeShowAnim();
            }
            else
            {
                OnShowSecondPanel?.Invoke();
                if (CurrentSecondDisplayedPanel != null)
                {
                    CurrentSecondDisplayedPanel.ClosePanel();
                }

                CurrentSecondDisplayedPanel = newPanel;
            }

            // Under the block the panel still becomes current and is prepared, but stays inactive
            // until BlockInfoPanels(false) reveals it.
            if (!_blockShowingInfoPanel)
            {
                newPanel.gameObject.SetActive(true);
            }
            
            newPanel.PreparePanel(newStructure, transformToCenterCam);
        }

        public void HideAllPanels()
        {
            // Without the block, panels are closed and cleared. With the block, they stay current
            // but are deactivated, so unblocking can show them again. Only the first panel raises
            // OnCloseOrHidePanel, and only in the blocked case.
            if (CurrentDisplayedPanel != null)
            {
                if (!_blockShowingInfoPanel)
                {
                    CurrentDisplayedPanel.ClosePanel();
                    CurrentDisplayedPanel = null;
                }
                else if (CurrentDisplayedPanel.gameObject.activeSelf)
                {
                    CurrentDisplayedPanel.gameObject.SetActive(false);
                    OnCloseOrHidePanel?.Invoke(CurrentDisplayedPanel);
                }
            }

            if (CurrentSecondDisplayedPanel != null)
            {
                if (!_blockShowingInfoPanel)
                {
                    CurrentSecondDisplayedPanel.ClosePanel();
                    CurrentSecondDisplayedPanel = null;
                }
                else if (CurrentSecondDisplayedPanel.gameObject.activeSelf)
                {
                    CurrentSecondDisplayedPanel.gameObject.SetActive(false);
                }
            }
        }

        internal void HandleBuildingOutline(Structure structure)
        {
            // Toggles the highlight: a different structure unselects the previous one and selects
            // itself, while the same structure again is unselected and the field is cleared.
            if (highlightedBuilding != structure)
            {
                UnhighlightHighlightedStructure();
                highlightedBuilding = structure;
                structure.Select();
            }
            else if (highlightedBuilding != null)
            {
                structure.Unselect();
                highlightedBuilding = null;
            }
        }

        private void UnhighlightHighlightedStructure()
        {
            if (highlightedBuilding != null)
            {
                highlightedBuilding.Unselect();
            }
        }

        public void DeselectHighlightedBuilding()
        {
            // Unselects the structure but keeps the field, so the next HandleBuildingOutline call
            // with that structure unselects it rather than selecting it.
            UnhighlightHighlightedStructure();
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
            // Listeners are told about the first panel, which remains current while the controller
            // is inactive.
            OnCloseOrHidePanel?.Invoke(CurrentDisplayedPanel);
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public bool DisplayStructure(Structure structure)
        {
            // True only while a first panel is current and shows this exact structure.
            return CurrentDisplayedPanel != null && CurrentDisplayedPanel.Structure == structure;
        }
    }
}
