/*
 * Shows a storage container's contents as a grid of ResourcePanel slots and keeps the grid in sync
 * with the container. ShowModule binds a container, and for an unscavenged storage also the
 * scavengable source. RefreshUI rebuilds the slots whenever OnResourcesUpdated or OnScavenged
 * fires. Slots are spawned from the pool on first need and kept in _resourcePanels; later
 * refreshes reuse them by index, and resets deactivate them instead of despawning. On each
 * refresh, every slot's drag permission and tooltip hints are recomputed from _dragBlockStatus and
 * the kind of ParentInfoPanel, and OnPanelClose unhooks the events.
 */
using System;
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Units;
using Language;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels
{
    public class StoragePanel : ModulePanelWithStructure, IResourcePanelsHolder
    {
        private const string storageCapacityKey = "Code.infoPanels.label.storageCapacity";

        public Group DisplayedSquad { get; private set; }
        public ResourcesContainer ResourcesContainer => _displayedResourcesContainer;

        private string storageCapacityText;
        private IScavengable _scavengable;

        public SpecificPanelInfo ParentInfoPanel { get; set; }

        protected ResourcePanel.Pool _resourcePanelsPool;
        /// <summary>
        /// Minimum number of slots RefreshUI shows when the contents are known; empty slots are
        /// added up to this count. The default of zero adds none.
        /// </summary>
        protected int _resourcePanelsConstNum;

        [SerializeField]
        protected TextMeshProUGUI resourcesCount;

        [SerializeField]
        protected TextMeshProUGUI resourcesLabel;

        [SerializeField]
        protected bool addToEventDrag;

        [SerializeField]
        protected Transform resourcePanelsParent;

        [SerializeField]
        protected Scrollbar storageScrollbar;

        protected List<ResourcePanel> _resourcePanels = new List<ResourcePanel>();
        protected List<ResourceID> _resourcesTypesInContainer = new List<ResourceID>();

        protected ResourcesContainer _displayedResourcesContainer;

        /// <summary>
        /// Starts as true, so drag stays blocked on every slot until
        /// SetDragBlockStatusToResourcePanels(false) is called.
        /// </summary>
        private bool _dragBlockStatus = true;

        public Action<ResourcePanel> OnResourcePanelSecondaryClicked;

        public void InitPanel(ResourcePanel.Pool resourcePanelPool, int resourcePanelsConstNum = 0)
        {
            _resourcePanelsPool = resourcePanelPool;
            _resourcePanelsConstNum = resourcePanelsConstNum;
        }

        public void SetSquad(Group squad)
        {
            DisplayedSquad = squad;
        }

        /// <summary>
        /// When unknown is true, RefreshUI shows "?" as the count and a single placeholder slot.
        /// _scavengable is cleared after the refresh, so the IStorage overload has to assign it
        /// after calling this method.
        /// </summary>
        public void ShowModule(ResourcesContainer newResourcesContainer, bool unknown = false)
        {
            _displayedResourcesContainer = newResourcesContainer;
            _displayedResourcesContainer.OnResourcesUpdated += RefreshModule;
            
            resourcesLabel.text = $"{storageCapacityText}:";
            
            RefreshUI(_displayedResourcesContainer, unknown);
            _scavengable = null;

            storageScrollbar.value = 1f;
        }

        private void OnDestroy()
        {
            foreach (var panel in _resourcePanels)
            {
                panel.OnSecodaryClick -= HandleResourcePanelSecondaryClick;
            }
            
            if (_displayedResourcesContainer != null)
            {
                _displayedResourcesContainer.OnResourcesUpdated -= RefreshModule;
            }
        }

        public void ShowModule(IStorage storage)
        {
            // A ruined building shows its contents as known, even if it is scavengable and not yet
            // scavenged.
            if (storage is Building { IsRuined: true })
            {
                ShowModule(storage.ResourcesContainer, false);
                return;
            }

            if (storage is IScavengable scavengable)
            {
                if (!scavengable.IsScavenged())
                {
                    ShowModule(storage.ResourcesContainer, true);
                    // Assigned only after ShowModule, because ShowModule resets _scavengable to
                    // null. Once OnScavenged fires, RefreshModule sees IsScavenged as true and
                    // redraws with the real contents.
                    _scavengable = scavengable;
                    _scavengable.OnScavenged += RefreshModule;
                }
                else
                {
                    ShowModule(storage.ResourcesContainer, false);
                }
            }
            else
            {
                ShowModule(storage.ResourcesContainer, false);
            }

        }

        /// <summary>
        /// Unknown mode lasts only while a scavengable is bound and not yet scavenged; with none
        /// bound, the contents are always shown.
        /// </summary>
        private void RefreshModule()
        {
            if (_scavengable == null || _scavengable.IsScavenged())
            {
                RefreshUI(_displayedResourcesContainer);
            }
            else
            {
                RefreshUI(_displayedResourcesContainer, true);
            }
        }

        private void RefreshModule(IScavengable building)
        {
            RefreshModule();
        }

        /// <summary>
        /// Unhooks both events and empties the slots; the panels stay in the list for reuse on the
        /// next ShowModule.
        /// </summary>
        public override void OnPanelClose()
        {
            if (_displayedResourcesContainer != null)
            {
                _displayedResourcesContainer.OnResourcesUpdated -= RefreshModule;
            }

            if (_scavengable != null)
            {
                _scavengable.OnScavenged -= RefreshModule;
            }

            ResetResourcePanels();
        }
        
        protected void Awake()
        {
            storageCapacityText = LEManager.Get(storageCapacityKey, false);
        }
        
        public void SetStorageName(string storageName)
        {
            storageCapacityText = storageName;
        }
        
        public void SetParentInfoPanel(SpecificPanelInfo infoPanel)
        {
            ParentInfoPanel = infoPanel;
        }

        /// <summary>
        /// Panel index equals the type's position in the type list. A skipped type (zero amount,
        /// None or the basic melee weapon) therefore leaves a gap whose panel stays inactive from
        /// the reset; for example, types [A, None, B] fill panels 0 and 2.
        /// </summary>
        protected virtual void RefreshUI(ResourcesContainer resourcesContainer,
            bool unknown = false)
        {
            ResetResourcePanels();

            SetResourcesCountText(resourcesContainer, unknown);
            
            resourcesContainer.GetTypesInContainer(_resourcesTypesInContainer);

            for (int i = 0; i < _resourcesTypesInContainer.Count; i++)
            {
                if (resourcesContainer.Resources[_resourcesTypesInContainer[i]] <= 0 ||
                    _resourcesTypesInContainer[i] == ResourceID.None ||
                    _resourcesTypesInContainer[i] == ResourceID.eq_basic_melee_weapon)
                    continue;

                var currentPanel = PrepareResourcePanel(i);
                currentPanel.SetRaycastTarget(true);
                currentPanel.TriggerValueVisibility(true);
                currentPanel.SetResourceCrates(
                    new ResourceCrate(_resourcesTypesInContainer[i],
                        resourcesContainer.Resources[_resourcesTypesInContainer[i]]),
                    resourcesContainer.Resources[_resourcesTypesInContainer[i]], resourcesContainer);

                currentPanel.SetResourceContainer(resourcesContainer);
            }

            // Covers every panel in the list, including inactive ones. Drag is allowed only when
            // _dragBlockStatus is false and the panel holds a non-empty crate. By default no hints
            // show; a finished structure shows only the discard hint, and a squad panel shows all
            // three. ResetTooltipText must come after the flags, because SetResourceCrates built
            // the tooltip before they were set.
            foreach (var resourcePanel in _resourcePanels)
            {
                var containsResource = resourcePanel.ResourceCrate is not null && !resourcePanel.ResourceCrate.IsEmpty();
                var blockDrag = _dragBlockStatus || !containsResource;

                resourcePanel.DragCaller.SetStatus(blockDrag);
                
                resourcePanel.SetShowDropDescriptionStatus(false);
                resourcePanel.SetShowUseDescriptionStatus(false);
                resourcePanel.SetShowDiscardDescriptionStatus(false);
                
                if (ParentInfoPanel != null)
                {
                    if (ParentInfoPanel is NewStructurePanelInfo structInfo && structInfo.Structure.IsDone)
                    {
                        resourcePanel.SetShowDropDescriptionStatus(false);
                        resourcePanel.SetShowUseDescriptionStatus(false);
                        resourcePanel.SetShowDiscardDescriptionStatus(true);
                    }
                    else if (ParentInfoPanel is SquadPanelInfo)
                    {
                        resourcePanel.SetShowDropDescriptionStatus(true);
                        resourcePanel.SetShowUseDescriptionStatus(true);
                        resourcePanel.SetShowDiscardDescriptionStatus(true);
                    }
                }

                resourcePanel.ResetTooltipText();
            }

            if (!unknown)
            {
                // Pads with empty but active slots from the type count up to
                // _resourcePanelsConstNum; for example, 3 types with a minimum of 8 prepares
                // panels 3 to 7. With more types than the minimum, nothing is added.
                for (int i = _resourcesTypesInContainer.Count; i < _resourcePanelsConstNum; i++)
                {
                    var panelPrepared = PrepareResourcePanel(i);
                    panelPrepared.SetResourceContainer(resourcesContainer);
                }
            }
            else
            {
                // A single placeholder slot after the type slots, with its value label hidden; the
                // res_unknown crate makes SetResourceCrates disable its DragCaller.
                var unknownPanel = PrepareResourcePanel(_resourcesTypesInContainer.Count);
                unknownPanel.TriggerValueVisibility(false);
                unknownPanel.SetResourceCrates(new ResourceCrate(ResourceID.res_unknown, 0f), 0f, resourcesContainer);
                unknownPanel.SetResourceContainer(resourcesContainer);
            }
        }

        /// <summary>
        /// A panel is spawned only when panelIndex is past the end of the list. It is appended,
        /// parented and subscribed to secondary clicks once at spawn, and reused panels keep that
        /// subscription. Every returned panel is activated, unlocked and given a visible
        /// background.
        /// </summary>
        protected ResourcePanel PrepareResourcePanel(int panelIndex)
        {
            ResourcePanel resourcePanel;

            if (panelIndex >= _resourcePanels.Count)
            {
                resourcePanel = _resourcePanelsPool.Spawn();
                resourcePanel.SetResourcePanelsHolder(this);
                resourcePanel.transform.SetParent(resourcePanelsParent);
                resourcePanel.transform.localScale = Vector3.one;
                resourcePanel.OnSecodaryClick += HandleResourcePanelSecondaryClick;
                _resourcePanels.Add(resourcePanel);
            }
            else
            {
                resourcePanel = _resourcePanels[panelIndex];
            }

            resourcePanel.gameObject.SetActive(true);
            resourcePanel.Unlock();
            
            resourcePanel.SetBackgroundVisibility(true);

            return resourcePanel;
        }

        /// <summary>
        /// Applies the same drag rule as RefreshUI to the existing panels right away, and stores
        /// the status for later refreshes.
        /// </summary>
        public void SetDragBlockStatusToResourcePanels(bool status)
        {
            _dragBlockStatus = status;

            foreach (var resourcePanel in _resourcePanels)
            {
                var containsResource = resourcePanel.ResourceCrate is not null && !resourcePanel.ResourceCrate.IsEmpty();
                var blockDrag = _dragBlockStatus || !containsResource;

                resourcePanel.DragCaller.SetStatus(blockDrag);
            }
        }

        protected void SetResourcesCountText(ResourcesContainer resourcesContainer, bool unknown = false)
        {
            // Used space is the capacity minus SpaceLeftInCrates, so a capacity of 20 with 5 left
            // shows "15 / 20".
            resourcesCount.text = unknown ? "?" :  $"{resourcesContainer.Capacity - resourcesContainer.SpaceLeftInCrates} / {resourcesContainer.Capacity}";
        }

        /// <summary>
        /// Empties and deactivates every slot but keeps it in _resourcePanels, so
        /// PrepareResourcePanel can reuse it by index.
        /// </summary>
        protected void ResetResourcePanels()
        {
            for (int i = 0; i < _resourcePanels.Count; i++)
            {
                _resourcePanels[i].SetEmpty();
                _resourcePanels[i].gameObject.SetActive(false);
            }
        }

        public void RemoveResource(ResourceID resourceID, float quantity)
        {
            _displayedResourcesContainer.RemoveResource(resourceID, quantity, false);
        }

        public void AddResource(ResourceID resourceID, float quantity)
        {
            _displayedResourcesContainer.AddResource(resourceID, quantity);
        }

        public override void ShowModuleWithStructure(Structure structure)
        {
            if (structure is IStorage storage)
            {
                ShowModule(storage);
            }
        }

        #region Events

        private void HandleResourcePanelSecondaryClick(ResourcePanel resourcePanel)
        {
            OnResourcePanelSecondaryClicked?.Invoke(resourcePanel);
        }

        #endregion
    }
}
