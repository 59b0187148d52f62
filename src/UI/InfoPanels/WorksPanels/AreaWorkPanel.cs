/*
 * Shows an area work's remaining profit as resource rows with progress. SetWorkBase first drops
 * any previous work's subscription and then binds the new work. It adds one row per profit entry,
 * capped at its starting amount, refreshes the rows once, and subscribes to profit changes that
 * repeat the refresh. ClosePanel undoes this, and Clear is the single place that unsubscribes and
 * forgets the work.
 */
using System.Collections.Generic;
using Data.Resorces;
using Gameplay;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Units.Workers;
using ModestTree;
using UI.Panels.WorksPanels;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UI.InfoPanels.NestedUIElements;

namespace UI.InfoPanels.WorksPanels
{
    using AreaWork = Gameplay.Units.Workers.AreaWork;

    public class AreaWorkPanel : WorkPanel
    {
        [SerializeField] private ConstructionPanel constructionPanel;
        [SerializeField] private RectTransform scavengedResourcesContainer;
        /// <summary>
        /// Set from code rather than the Inspector; UpdateResources looks up resource data through
        /// it, so it must be assigned before a work is bound.
        /// </summary>
        [HideInInspector] public ResourcesDataContainer ResourcesDataContainer;
        
        private Gameplay.Units.Workers.AreaWork _areaWork;

        /// <summary>
        /// Rebuilt from the work's profit on every refresh, keyed by resource data instead of
        /// resource ID.
        /// </summary>
        private readonly Dictionary<ResourceData, float> _resources =
            new Dictionary<ResourceData, float>();

        [Inject]
        public void Inject(Notificator notificator)
        {
            header.SetNotificator(notificator);
        }

        public override void Init()
        {
            base.Init();
            constructionPanel.Construct(InfoPanelController);
        }

        public override void SetName(string name)
        {
            
        }

        public override void SetWorkBase(Gameplay.Units.Player.Workers.WorkSystem.WorkBase workBase)
        {
            // Clearing before the base setup makes a reused panel stop listening to the work it
            // showed before.
            Clear();
            
            base.SetWorkBase(workBase);

            header.SetIntegrityVisibility(true);
            
            header.SetNextTooltipId("AreaWork_Panel_Next_Btn");
            header.SetPreviousTooltipId("AreaWork_Panel_Prev_Btn");

            _areaWork = workBase as Gameplay.Units.Workers.AreaWork;

            // Works of any other type still get the base setup, but no resource rows or profit
            // subscription.
            if (_areaWork == null)
                return;
            
            header.ShowModule(_areaWork);
            
            _areaWork.OnProfitChanged += UpdateResources;
            SetResources(_areaWork);
            UpdateResources(_areaWork);
            
            footer.SetAddress(GetAddress(_areaWork.GetPosition()), _areaWork.GetPosition());
            
            LayoutRebuilder.ForceRebuildLayoutImmediate (scavengedResourcesContainer);
        }
        
        public override void ClosePanel()
        {
            Clear();
            constructionPanel.ClearPanel();
            
            header.SetIntegrityVisibility(false);
            
            base.ClosePanel();
        }

        private void SetResources(Gameplay.Units.Workers.AreaWork areaWork)
        {
            foreach (var resource in areaWork.Profit)
            {
                // Each row's maximum is that resource's starting profit, so StartingProfit must
                // contain every key found in Profit.
                constructionPanel.AddCycle(resource.Key, areaWork.StartingProfit[resource.Key]);
            }
        }
        
        private void UpdateResources(Gameplay.Units.Workers.AreaWork areaWork)
        {
            UpdateResources(areaWork.Profit);

            foreach (var resource in areaWork.Profit)
            {
                // Rows show how much has been taken so far: with a starting profit of 10 and 4
                // left, the row shows 6 of 10.
                var usedResources = areaWork.StartingProfit[resource.Key] - resource.Value;
                constructionPanel.SetProductionResourcesCount(resource.Key, usedResources, areaWork.StartingProfit[resource.Key]);
            }
        }
        
        private void UpdateResources(IReadOnlyDictionary<ResourceID, float> resources)
        {
            // Cleared first so the dictionary holds only the latest profit snapshot.
            _resources.Clear();

            foreach (var resource in resources)
            {
                _resources.Add(ResourcesDataContainer.GetResourceDataByType(resource.Key), resource.Value);
            }
        }
        
        protected override void OnDeleted()
        {
            // Deletes the work through the held reference before base.OnDeleted runs.
            DeleteAreaWork();
            base.OnDeleted();
        }
        
        private void DeleteAreaWork()
        {
            _areaWork.DeleteWork();
        }

        private void Clear()
        {
            // Calls after the first one find the field null and return without doing anything.
            if (_areaWork == null)
                return;

            _areaWork.OnProfitChanged -= UpdateResources;
            _areaWork = null;
        }

        private void OnValidate()
        {
            // Editor-time check that the nested resource panel is assigned.
            Assert.IsNotNull(constructionPanel);
        }
    }
}
