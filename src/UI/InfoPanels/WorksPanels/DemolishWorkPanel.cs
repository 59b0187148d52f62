/*
 * Shows the demolition work of any structure, with rows for the resources it yields, worker
 * controls, and a delete or resume button chosen by whether the work is paused. PreparePanel can
 * run on a panel that is already open: it unhooks the previous structure's death handler before
 * binding the new structure, its deconstruct work and its address. SetWorkBase clears both the
 * profit subscription and the resource rows before rebuilding them, so rows from an earlier work
 * are removed. Deleting a started demolition pauses it and offers Resume, while an unstarted one
 * goes through base deletion. OnResumed restarts the work and registers the panel for looping.
 */
using Data.Resorces;
using Gameplay;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Rebuilding;
using Gameplay.Units.Player.Workers.WorkSystem.Works;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using UI.Panels.WorksPanels;
using UnityEngine.UI;
using UnityEngine;
using Zenject;
using UI.InfoPanels.NestedUIElements;

namespace UI.InfoPanels.WorksPanels
{
    public class DemolishWorkPanel : WorkPanel
    {
        [SerializeField] private ConstructionPanel constructionPanel;
        [SerializeField] private RectTransform scavengedResourcesContainer;
        [SerializeField] private Button resumeButton;
        [SerializeField] private GameObject scavengingPanel;

        private Structure _structure;
        /// <summary>
        /// Localized title stored by SetName and shown when PreparePanel calls FillName.
        /// </summary>
        private string _demolishWorkName;

        private DeconstructWork _demolishWork;
        private DeconstructWorkController _deconstructWorkController;

        protected override void Awake()
        {
            base.Awake();
            resumeButton.onClick.AddListener(OnResumed);
            // SetName only stores the title here; the header shows it once PreparePanel calls
            // FillName.
            SetName(Language.LEManager.Get("Code.demolish_task"));
        }

        [Inject]
        public void Inject(SignalBus signalBus, Notificator notificator, DeconstructWorkController deconstructWorkController)
        {
            workersCountChanger.SignalBus = signalBus;
            header.SetNotificator(notificator);
            // Kept for OnResumed, which hands it to SetPanelLooping.
            _deconstructWorkController = deconstructWorkController;
        }

        public override void Init()
        {
            base.Init();
            constructionPanel.Construct(InfoPanelController);
        }

        public override void SetName(string name)
        {
            _demolishWorkName = name;
        }

        public override void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            // Unhooks the structure shown before, so a reused panel is not closed by that
            // structure's death; the null check covers the first call.
            if (Structure != null && Structure.Health != null && Structure.Draft.IsPlaceableStructure())
                Structure.Health.OnDeath -= ClosePanel;
            header.ShowModule(structure);
            // ClosePanel reads the base Structure property, while OnResumed uses _structure, so
            // both are set.
            Structure = structure;
            FillName(_demolishWorkName);
            SetWorkBase(structure.DeconstructWork);
            SetStructure(structure);
            footer.SetAddress(structure.Address, structure.Position);
            
            if (transformToCenterCam != null)
            {
                Cameras.GameCamera.Active.CenterOnObjectWithCamZoom(transformToCenterCam);
            }

            // Added and removed under the same condition here and in ClosePanel, so the two checks
            // must stay matched.
            if (Structure.Health != null && Structure.Draft.IsPlaceableStructure())
                Structure.Health.OnDeath += ClosePanel;
        }

        public override void SetWorkBase(Gameplay.Units.Player.Workers.WorkSystem.WorkBase workBase)
        {
            Clear();
            // Clearing the rows here, and not only in ClosePanel, lets PreparePanel switch
            // structures without leftover rows.
            constructionPanel.ClearPanel();
            
            base.SetWorkBase(workBase);
            
            header.SetNextTooltipId("DemolishWork_Panel_Next_Btn");
            header.SetPreviousTooltipId("DemolishWork_Panel_Prev_Btn");

            _demolishWork = workBase as DeconstructWork;

            if (_demolishWork == null)
                return;

            // Subscribes first, then builds the rows and refreshes them once, so the panel is
            // current before the first profit change.
            _demolishWork.OnProfitChanged += UpdateResources;
            SetResources(_demolishWork);
           
            UpdateResources(_demolishWork);
            // A paused work shows Resume in place of Delete and hides the navigation arrows and
            // the scavenging section.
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
            
            LayoutRebuilder.ForceRebuildLayoutImmediate (scavengedResourcesContainer);
        }

        public void SetStructure(Structure newStructure)
        {
            _structure = newStructure;
        }

        public Structure GetCurrentStructure()
        {
            return _structure;
        }

        public override void ClosePanel()
        {
            // Structure is read without a null check, so PreparePanel must have run before the
            // panel is closed.
            if (Structure.Health != null && Structure.Draft.IsPlaceableStructure())
                Structure.Health.OnDeath -= ClosePanel;
            
            Clear();
            constructionPanel.ClearPanel();
            
            header.SetIntegrityVisibility(false);
            
            base.ClosePanel();
        }

        private void UpdateResources(Work work)
        {     
            var demoltionWork = work as DeconstructWork;
            var profit = demoltionWork.GetProfit();
            // Each row shows starting minus profit against the starting amount. A starting amount
            // of 12 with 5 in profit shows 7 of 12, and a resource absent from profit shows 12 of
            // 12.
            foreach (var resource in demoltionWork.StartingProfit)
            {
                var usedResources = 0f;
                if (profit.ContainsKey(resource.Key))
                {
                    usedResources = profit[resource.Key];
                }

                constructionPanel.SetProductionResourcesCount(resource.Key, resource.Value - usedResources, resource.Value);
            }

            
        }

        private void SetResources(DeconstructWork demolishWork)      
        {
            demolishWork.GetProfit();
            foreach (var resource in demolishWork.StartingProfit)
            {
                // The row maximum is rounded down, so a starting amount of 4.9 gives a row capped
                // at 4.
                constructionPanel.AddCycle(resource.Key, Mathf.Floor(resource.Value));
            }
        }

        private void Clear()
        {
            // Calls after the first one find the field null and return without doing anything.
            if (_demolishWork == null)
                return;

            _demolishWork.OnProfitChanged -= UpdateResources;
            _demolishWork = null;
        }

        protected override void OnDeleted()
        {
            // When the work has progress, deleting switches to the paused layout with Resume, and
            // the panel stays bound to the work.
            if (_demolishWork.Progress > 0)
            {
                scavengingPanel.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                resumeButton.gameObject.SetActive(true);
                header.SetArrowsVisibility(false);
                _demolishWork.DeleteWork();
            }
            else
            {
                // Copied to a local so DeleteWork still reaches the work after base.OnDeleted
                // runs, even if that clears _demolishWork.
                var deconstructWork = _demolishWork;
                base.OnDeleted();    
                deconstructWork.DeleteWork();
            }
        }

        protected void OnResumed()
        {
            _demolishWork.ResumeWork();
            deleteButton.gameObject.SetActive(true);
            resumeButton.gameObject.SetActive(false);
            header.SetArrowsVisibility(true);
            scavengingPanel.SetActive(true);
            // SetPanelLooping receives _structure, which PreparePanel sets through SetStructure.
            SetPanelLooping(_deconstructWorkController, _structure);
        }
    }
}
