/*
 * UI panel for a structure's deconstruction work. It shows the localized task name, the address,
 * and resource rows that compare current profit with the starting profit. PreparePanel binds a
 * structure and its DeconstructWork and subscribes to the work's profit changes. For placeable
 * structures with health, it also subscribes to the death event so the panel closes itself. The
 * delete and resume buttons switch between a paused layout and a running layout. Clear drops the
 * profit subscription before each rebind and on close.
 */
using System;
using DG.Tweening;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Notifications;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Works;
using Gameplay.Units.Workers;
using Language;
using UI.InfoPanels.NestedUIElements;
using UI.Panels;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.Panels.WorksPanels
{
    public class DemolishWorkPanel : WorkPanel
    {
        [SerializeField] private ConstructionPanel constructionPanel;
        [SerializeField] private RectTransform scavengedResourcesContainer;
        [SerializeField] private Button resumeButton;
        [SerializeField] private GameObject scavengingPanel;

        private Structure _structure;
        private string _demolishWorkName;
        private DeconstructWork _demolishWork;
        private DeconstructWorkController _deconstructWorkController;

        protected override void Awake()
        {
            base.Awake();
            resumeButton.onClick.AddListener(OnResumed);
            SetName(LEManager.Get("Code.demolish_task"));
        }

        [Inject]
        public void Inject(SignalBus signalBus, StructureNotificator structureNotificator, DeconstructWorkController deconstructWorkController)
        {
            workersCountChanger.SignalBus = signalBus;
            header.SetNotificator(structureNotificator);
            _deconstructWorkController = deconstructWorkController;
        }

        public override void Init()
        {
            base.Init();
            constructionPanel.Construct(InfoPanelController);
        }

        /// <summary>
        /// Only stores the name. It becomes visible when PreparePanel passes it to FillName.
        /// </summary>
        public override void SetName(string arg0)
        {
            _demolishWorkName = arg0;
        }

        public override void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            // Unsubscribes from the previously shown structure before switching, so that
            // structure's death cannot close the panel for the new one.
            if (Structure != null && Structure.Health != null && Structure.Draft.IsPlaceableStructure()) Structure.Health.OnDeath -= ClosePanel;
            header.ShowModule(structure);
            Structure = structure;
            FillName(_demolishWorkName);
            SetWorkBase(structure.DeconstructWork);
            SetStructure(structure);
            footer.SetAddress(structure.Address, structure.Position);
            if (transformToCenterCam != null)
                Cameras.GameCamera.Active.CenterOnObjectWithCamZoom(transformToCenterCam);

            // Uses the same condition as the unsubscribe above and in ClosePanel, so subscriptions
            // stay paired.
            if (Structure.Health != null && Structure.Draft.IsPlaceableStructure()) Structure.Health.OnDeath += ClosePanel;
        }

        public override void SetWorkBase(WorkBase workBase)
        {
            // Detaches the previous work's profit handler before binding the new work, so only one
            // work updates the rows.
            Clear();
            constructionPanel.ClearPanel();
            base.SetWorkBase(workBase);
            
            header.SetNextTooltipId("DemolishWork_Panel_Next_Btn");
            header.SetPreviousTooltipId("DemolishWork_Panel_Prev_Btn");

            _demolishWork = workBase as DeconstructWork;
            // For a work that is not a DeconstructWork, the rows stay empty and the buttons keep
            // their current state.
            if (_demolishWork == null) return;

            _demolishWork.OnProfitChanged += UpdateResources;
            SetResources(_demolishWork);
            UpdateResources(_demolishWork);

            // Paused layout: resume replaces delete, and the arrows and scavenging panel are
            // hidden. The else branch is the reverse. OnDeleted and OnResumed toggle the same four
            // elements.
            if (_demolishWork.IsPaused)
            {
                deleteButton.gameObject.SetActive(false);
                resumeButton.gameObject.SetActive(true);
                header.SetArrowsVisibility(false);
                scavengingPanel.SetActive(false);
            }
            else
            {
                deleteButton.gameObject.SetActive(true);
                resumeButton.gameObject.SetActive(false);
                header.SetArrowsVisibility(true);
                scavengingPanel.SetActive(true);
            }

            // Forces layout now so the rows just added are sized in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(scavengedResourcesContainer);
        }

        public void SetStructure(Structure newStructure) {
            _structure = newStructure;
        }

        public Structure GetCurrentStructure() {
            return _structure;
        }

        public override void ClosePanel()
        {
            if (Structure.Health != null && Structure.Draft.IsPlaceableStructure()) Structure.Health.OnDeath -= ClosePanel;
            
            Clear();
            constructionPanel.ClearPanel();

            header.SetIntegrityVisibility(false);
            base.ClosePanel();
        }

        /// <summary>
        /// Each row receives the starting value minus the current profit, with a resource missing
        /// from the profit counted as 0. For example, starting 10 with current 4 passes 6 and 10.
        /// </summary>
        private void UpdateResources(Work work)
        {
            DeconstructWork deconstructWork = work as DeconstructWork;
            var profit = deconstructWork.GetProfit();

            // Only resources in StartingProfit get rows. Resources that appear only in the current
            // profit are ignored.
            foreach (var resource in deconstructWork.StartingProfit)
            {
                var currentValue = 0f;
                if (profit.ContainsKey(resource.Key))
                    currentValue = profit[resource.Key];
                
                constructionPanel.SetProductionResourcesCount(resource.Key, resource.Value - currentValue, resource.Value);
            }
        }

        private void SetResources(DeconstructWork demolishWork)
        {
            demolishWork.GetProfit();
            foreach (var resource in demolishWork.StartingProfit)
            {
                // One row per starting resource, with its total rounded down, so 7.8 becomes 7.
                constructionPanel.AddCycle(resource.Key, Mathf.Floor(resource.Value));
            }
        }

        private void Clear()
        {
            if (_demolishWork == null)
            {
                return;
            }

            _demolishWork.OnProfitChanged -= UpdateResources;
            _demolishWork = null;
        }

        protected override void OnDeleted() {
            // If the work has progressed, the panel stays open in the paused layout with resume
            // offered. Otherwise the panel goes through base OnDeleted first.
            if (_demolishWork.Progress > 0f)
            {
                scavengingPanel.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                resumeButton.gameObject.SetActive(true);
                header.SetArrowsVisibility(false);
                
                _demolishWork.DeleteWork();
            }
            else
            {
                // The local copy keeps the work reachable for DeleteWork whatever base.OnDeleted
                // does to _demolishWork.
                var work = _demolishWork;
                base.OnDeleted();
                work.DeleteWork();
            }
        }

        protected void OnResumed()
        {
            _demolishWork.ResumeWork();
            
            deleteButton.gameObject.SetActive(true);
            resumeButton.gameObject.SetActive(false);
            header.SetArrowsVisibility(true);
            scavengingPanel.SetActive(true);
            
            // Uses the structure stored by SetStructure during PreparePanel.
            SetPanelLooping(_deconstructWorkController, _structure);
        }
    }
}
