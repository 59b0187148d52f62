/*
 * Lists one production cycle row per resource under a localized label. AddCycle instantiates a row
 * from the prefab into the list, SetProductionResourcesCount routes progress values to rows by
 * resource type, and ClearPanel notifies and destroys every row. Construct subscribes to the
 * controller's close-or-hide event and forwards it to every row; OnDestroy expects that controller
 * to have been set by Construct.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.GameResources;
using Gameplay.Rebuilding.Towers;
using TMPro;
using UnityEngine;

namespace UI.InfoPanels.NestedUIElements
{
    public class ConstructionPanel : MonoBehaviour
    {
        [SerializeField] private ProductionCycle productionCyclePrefab;
        [SerializeField] private RectTransform cyclesParent;
        [SerializeField] private TextMeshProUGUI panelLabel;
        [SerializeField] private string panelLabelKey;

        private readonly List<ProductionCycle> _productionCycles = new List<ProductionCycle>();
        private InfoPanelController _infoPanelController;

        public void Construct(InfoPanelController infoPanelController)
        {
            _infoPanelController = infoPanelController;
            _infoPanelController.OnCloseOrHidePanel += HandleCloseOrHidePanel;
        }

        private void OnDestroy()
        {
            _infoPanelController.OnCloseOrHidePanel -= HandleCloseOrHidePanel;
        }

        private void HandleCloseOrHidePanel(SpecificPanelInfo panel)
        {
            foreach (var cycle in _productionCycles)
            {
                cycle.HandleCloseOrHidePanel();
            }
        }

        public void Awake()
        {
            panelLabel.text = Language.LEManager.Get(panelLabelKey) + ":";
        }

        /// <summary>
        /// Rows are matched by resource type. If several rows share a type, each gets the same
        /// values; if no row matches, nothing changes.
        /// </summary>
        public void SetProductionResourcesCount(ResourceID resource, float currentValue, float maxValue)
        {
            foreach (var cycle in _productionCycles)
            {
                if (cycle.GetResourceType() == resource)
                {
                    cycle.ChangeResourcesProgress(currentValue, maxValue);
                }
            }
        }

        public void AddCycle(ResourceID resourceID, float maxQuantity = 0)
        {
            var cycle = Instantiate(productionCyclePrefab, cyclesParent);
            cycle.Init(true, resourceID, maxQuantity);
            _productionCycles.Add(cycle);
        }

        public void ClearPanel()
        {
            // Rows get the same notification as on a controller close before they are destroyed.
            // Null is passed as the panel because the handler never reads it.
            HandleCloseOrHidePanel(null);

            // DestroyImmediate removes each row object at once instead of at the end of the frame.
            // Iterating from the end and then clearing leaves the list empty.
            for (int i = _productionCycles.Count - 1; i >= 0; i--)
            {
                DestroyImmediate(_productionCycles[i].gameObject);
            }
            _productionCycles.Clear();
        }
    }
}
