/*
 * Shows a container's resources as a grid of reusable ResourcePanel slots, one per resource type
 * with a positive count, plus a label of used space over total capacity. SetResourcesContainer
 * subscribes RefreshMyUI to the container's OnResourcesUpdated, and ManualRefresh redraws on
 * demand; both paths end in RefreshUI. RefreshUI first returns every used panel to
 * squadResourcePanelsPool, then draws each resource with a panel taken from the front of the pool
 * or created from the configured prefab under squadResourceTransform. Panels move between the pool
 * and _usedSquadResourcePanels and are hidden rather than destroyed, and double clicks on created
 * panels are re-raised through onDoubelClickResorces.
 */
using System;
using System.Collections.Generic;
using Gameplay;
using Gameplay.GameResources;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels
{
    public class ResorcesContainerPanel : MonoBehaviour
    {
        /// <summary>
        /// Layout sizes in UI units, read only by UpdateSize: ten panels per row, each row 38 high,
        /// plus 40 for the label above the scroll view.
        /// </summary>
        private const int MAX_RESOURCE_IN_ROW = 10;
        private const int HEIGHT_ROW          = 38;
        private const int HEIGHT_LABEL        = 40;

        [SerializeField] private RectTransform thisRectTransform;
        [SerializeField] private RectTransform squadResourceTransform;
        /// <summary>
        /// Hidden panels ready for reuse; RefreshUI takes from index 0, so the list order decides
        /// which panel object shows which resource.
        /// </summary>
        [SerializeField] private List<ResourcePanel> squadResourcePanelsPool = new List<ResourcePanel>();
        [SerializeField] private RectTransform scrolViewRectTransform;
        [SerializeField] private RectTransform scrolViewContent;
        [SerializeField] private TMPro.TextMeshProUGUI resorcesCount;
        [SerializeField] private bool addToEventDrag;

        private readonly List<ResourceID> _resourcesTypesInContainer = new List<ResourceID>();
        private ResourcesContainer _resourcesContainer;
        /// <summary>
        /// Panels currently showing a resource; ResetSquadResourcePanels moves all of them back to
        /// the pool.
        /// </summary>
        private List<ResourcePanel> _usedSquadResourcePanels = new List<ResourcePanel>();

        /// <summary>
        /// Number of rows the scroll view grows to before the remaining rows have to be scrolled.
        /// </summary>
        [SerializeField]private int maxRow = 3;

        public event Action<ResourceCrate> onDoubelClickResorces;

        /// <summary>
        /// Moves the OnResourcesUpdated subscription from the old container to the new one, so only
        /// one container drives this panel; passing null just unsubscribes. Nothing is redrawn
        /// until the container raises the event.
        /// </summary>
        public void SetResourcesContainer(ResourcesContainer resourcesContainer)
        {
            if (_resourcesContainer != null)
            {
                _resourcesContainer.OnResourcesUpdated -= RefreshMyUI;
            }

            _resourcesContainer = resourcesContainer;

            if (_resourcesContainer != null)
            {
                _resourcesContainer.OnResourcesUpdated += RefreshMyUI;
            }
        }

        private void RefreshMyUI()
        {
            RefreshUI(_resourcesContainer);
        }

        /// <summary>
        /// Reads counts from _resourcesContainer but passes the resourcesContainer argument to each
        /// panel and to the capacity text, so both callers pass the same container that is held in
        /// the field.
        /// </summary>
        private void RefreshUI(ResourcesContainer resourcesContainer)
        {
            ResetSquadResourcePanels();
            _resourcesContainer.GetTypesInContainer(_resourcesTypesInContainer);
            foreach (var type in _resourcesTypesInContainer)
            {
                // Types with a zero or negative count, ResourceID.None and eq_basic_melee_weapon
                // get no panel.
                if (_resourcesContainer.Resources[type] <= 0)
                    continue;

                if (type == ResourceID.None)
                    continue;

                if (type == ResourceID.eq_basic_melee_weapon)
                    continue;
                
                ResourcePanel squadResourcePanel;
                // Reuse takes the first pooled panel and moves it from the pool to the used list.
                if (squadResourcePanelsPool.Count > 0)
                {
                    squadResourcePanel = squadResourcePanelsPool[0];
                    squadResourcePanelsPool.RemoveAt(0);
                    _usedSquadResourcePanels.Add(squadResourcePanel);
                }
                else
                {
                    // With an empty pool two panels are instantiated: one shows this resource and
                    // the other goes into the pool.
                    squadResourcePanel = CreateSquadResourcePanel();
                    squadResourcePanelsPool.Add(CreateSquadResourcePanel());
                    _usedSquadResourcePanels.Add(squadResourcePanel);
                }

                // The crate and the separate amount argument both carry the container's current
                // count for this type.
                squadResourcePanel.SetResourceCrates(new ResourceCrate(type, _resourcesContainer.Resources[type]),
                    _resourcesContainer.Resources[type], resourcesContainer);
                
                squadResourcePanel.SetResourceContainer(_resourcesContainer);
                
                squadResourcePanel.Show();
            }

            // Runs after all resource panels are taken, so the extra slot is whichever panel is
            // first in the remaining pool.
            ShowAdditionalResourcePanel();
            SetResourcesCountText(resourcesContainer);
        }

        /// <summary>
        /// Used space is Capacity minus SpaceLeftInCrates; with capacity 20 and 5 left the label
        /// reads 15/20.
        /// </summary>
        private void SetResourcesCountText(ResourcesContainer resourcesContainer)
        {
            resorcesCount.text =
                (_resourcesContainer.Capacity - _resourcesContainer.SpaceLeftInCrates) + "/" +
                resourcesContainer.Capacity;
        }

        /// <summary>
        /// When the container can still accept a crate, shows one more pooled panel as an open
        /// slot. That panel stays in the pool, so the next reset hides it along with the rest.
        /// </summary>
        private void ShowAdditionalResourcePanel()
        {
            if (!_resourcesContainer.HasFreeSpaceForCrate)
            {
                return;
            }

            if (squadResourcePanelsPool.Count == 0)
            {
                squadResourcePanelsPool.Add(CreateSquadResourcePanel());
            }

            var freeSquadPanel = squadResourcePanelsPool[0];
            freeSquadPanel.Show();
        }

        private void InitializeSquadResourcePanel(ResourcePanel squadResourcePanel)
        {
            squadResourcePanel.OnDoubleClick += OnPointerdoubelClickSquadResourcePanel;
        }

        /// <summary>
        /// Instantiates the prefab from PrefabConfig as a child of squadResourceTransform and hooks
        /// its double click; only panels created here forward double clicks.
        /// </summary>
        private ResourcePanel CreateSquadResourcePanel()
        {
            ResourcePanel panel = Instantiate(JutsuGamesConfig.Runtime.Configs.GetConfig<PrefabConfig>().squadResourcePanelPrefab, squadResourceTransform);
            InitializeSquadResourcePanel(panel);
            return panel;
        }

        /// <summary>
        /// Hides pooled panels, then empties and returns used panels walking backwards, then
        /// reverses the whole pool. With pool [A] and used [B, C] the loop gives [A, C, B] and the
        /// reverse gives [B, C, A], so the previous panels come back first in their old order.
        /// </summary>
        private void ResetSquadResourcePanels()
        {
            for (var i = 0; i < squadResourcePanelsPool.Count; i++)
            {
                squadResourcePanelsPool[i].Hide();
            }

            for (int i = _usedSquadResourcePanels.Count - 1; i >= 0; i--)
            {
                _usedSquadResourcePanels[i].Hide();
                _usedSquadResourcePanels[i].SetEmpty();
                squadResourcePanelsPool.Add(_usedSquadResourcePanels[i]);
                _usedSquadResourcePanels.RemoveAt(i);
            }

            squadResourcePanelsPool.Reverse();
        }

        private void OnPointerdoubelClickSquadResourcePanel(ResourceCrate resorcesCrate)
        {
            onDoubelClickResorces?.Invoke(resorcesCrate);
        }

        private void OnPointerWasDragWeapon(ResourcePanel resourceCrateFromUI, ResourcePanel resourceCrateToUI)
        {
        }

        /// <summary>
        /// Sizes the grid from the pool count. With 25 pooled panels, 2.5 rows round up to 3 for a
        /// content height of 114; with maxRow 3, 2.5 is below 3 so the view is also 114 and the
        /// whole panel 154. At 40 panels, 4 rows give 152 of content but the view is capped at 114.
        /// The layout is rebuilt only when the panel height changes.
        /// </summary>
        private void UpdateSize()
        {
            float rowQuantityWithLabel = squadResourcePanelsPool.Count / (float)MAX_RESOURCE_IN_ROW;

            float heightRealContentField = HEIGHT_ROW * Mathf.Ceil(rowQuantityWithLabel);
            float heightScrollContentField = 0;
            if (rowQuantityWithLabel < maxRow)
            {
                heightScrollContentField = HEIGHT_ROW * Mathf.Ceil(rowQuantityWithLabel);
            }
            else
            {
                heightScrollContentField = HEIGHT_ROW * maxRow;
            }

            squadResourceTransform.sizeDelta = new Vector2(squadResourceTransform.sizeDelta.x, heightRealContentField);
            scrolViewContent.sizeDelta = new Vector2(scrolViewContent.sizeDelta.x, heightRealContentField);
            scrolViewRectTransform.sizeDelta = new Vector2(scrolViewRectTransform.sizeDelta.x, heightScrollContentField);
            if (thisRectTransform.sizeDelta.y != HEIGHT_LABEL + heightScrollContentField)
            {
                thisRectTransform.sizeDelta = new Vector2(thisRectTransform.sizeDelta.x,
                    HEIGHT_LABEL + heightScrollContentField);
                LayoutRebuilder.ForceRebuildLayoutImmediate(thisRectTransform);
            }
        }

        /// <summary>
        /// Sets the field directly, without moving the OnResourcesUpdated subscription that
        /// SetResourcesContainer manages, then redraws at once.
        /// </summary>
        public void ManualRefresh(ResourcesContainer resourcesContainer)
        {
            _resourcesContainer = resourcesContainer;
            RefreshUI(_resourcesContainer);
        }
    }
}
