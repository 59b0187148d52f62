/*
 * Shows a building's deadaptation work: resource rows for its remaining output, worker controls,
 * and a delete or resume button depending on whether the work is paused. PreparePanel binds a
 * building, its work and its address, and for placeable structures closes the panel when the
 * structure dies. SetWorkBase swaps the profit-change subscription and picks the paused or running
 * layout. Deleting a work that has progress pauses it in place and shows Resume, while deleting
 * one with no progress goes through the base deletion. OnResumed restarts the work and
 * re-registers the panel for looping through the controller's works.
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
    public class DeadaptWorkPanel : WorkPanel
    {
        [SerializeField] private ConstructionPanel constructionPanel;
        [SerializeField] private RectTransform scavengedResourcesContainer;
        [SerializeField] private Button resumeButton;
        [SerializeField] private GameObject scavengingPanel;

        private Structure _structure;
        /// <summary>
        /// Localized title stored by SetName; it only appears when PreparePanel passes it to
        /// FillName.
        /// </summary>
        private string _deadaptWorkName;

        private Gameplay.Units.Workers.WorkSystem.Works.DeadaptationWork _deadaptWork;
        private DeadaptationWorkController _deadaptationWorkController;

        protected override void Awake()
        {
            base.Awake();
            resumeButton.onClick.AddListener(OnResumed);
            // SetName only stores the title here; the header shows it once PreparePanel calls
            // FillName.
            SetName(Language.LEManager.Get("Code.deadaptation_task"));
        }

        [Inject]
        public void Inject(SignalBus signalBus, Notificator notificator, DeadaptationWorkController deadaptationWorkController)
        {
            workersCountChanger.SignalBus = signalBus;
            header.SetNotificator(notificator);
            // Kept for OnResumed, which hands it to SetPanelLooping.
            _deadaptationWorkController = deadaptationWorkController;
        }

        public override void Init()
        {
            base.Init();
            constructionPanel.Construct(InfoPanelController);
        }

        public override void SetName(string name)
        {
            _deadaptWorkName = name;
        }
        
        public override void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            // Only buildings carry a deadaptation work; for any other structure the call leaves
            // the panel untouched.
            var building = structure as Gameplay.Buildings.Building;

            if (building != null)
            {
                header.ShowModule(structure);
                header.SetIntegrityVisibility(false);
                // ClosePanel reads the base Structure property, while OnResumed uses _structure,
                // so both must be set here.
                Structure = structure;
                FillName(_deadaptWorkName);
                SetWorkBase(building.DeadaptationWork);
                SetStructure(structure);
                footer.SetAddress(structure.Address, structure.Position);
                
                if (transformToCenterCam != null)
                {
                    Cameras.GameCamera.Active.CenterOnObjectWithCamZoom(transformToCenterCam);
                }

                // The death hook is only added for placeable structures with health. ClosePanel
                // removes it under the same condition, so the two checks must stay matched.
                if (Structure.Health != null && Structure.Draft.IsPlaceableStructure())
                    Structure.Health.OnDeath += ClosePanel;
            }
        }

        public override void SetWorkBase(Gameplay.Units.Player.Workers.WorkSystem.WorkBase workBase)
        {
            Clear();
            
            base.SetWorkBase(workBase);
            
            header.SetNextTooltipId("DeadaptationWork_Panel_Next_Btn");
            header.SetPreviousTooltipId("DeadaptationWork_Panel_Prev_Btn");

            _deadaptWork = workBase as Gameplay.Units.Workers.WorkSystem.Works.DeadaptationWork;

            if (_deadaptWork == null)
                return;

            // Subscribes first, then builds the rows and refreshes them once, so the panel is
            // current before the first profit change.
            _deadaptWork.OnProfitChanged += UpdateResources;
            SetResources(_deadaptWork);
           
            UpdateResources(_deadaptWork);
            // A paused work shows Resume in place of Delete and hides the navigation arrows and
            // the scavenging section.
            if (_deadaptWork.IsPaused)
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
            // Reads Structure without a null check, so PreparePanel must have bound a building
            // before the panel is closed.
            if (Structure.Health != null && Structure.Draft.IsPlaceableStructure())
                Structure.Health.OnDeath -= ClosePanel;
            
            Clear();
            constructionPanel.ClearPanel();
            
            header.SetIntegrityVisibility(false);
            
            base.ClosePanel();
        }

        private void UpdateResources(Work work)
        {     
            var deadaptWork = work as Gameplay.Units.Workers.WorkSystem.Works.DeadaptationWork;
            // Each row shows starting minus profit against the starting amount. A starting amount
            // of 8 with 3 in profit shows 5 of 8, and a resource missing from profit counts as 0
            // and shows 8 of 8.
            var profit = deadaptWork.GetProfit();
            foreach (var resource in deadaptWork.StartingProfit)
            {
                var usedResources = 0f;
                if (profit.ContainsKey(resource.Key))
                {
                    usedResources = profit[resource.Key];
                }

                constructionPanel.SetProductionResourcesCount(resource.Key, resource.Value - usedResources, resource.Value);
            }
        }

        private void SetResources(Gameplay.Units.Workers.WorkSystem.Works.DeadaptationWork deadaptationWork)
        {
            deadaptationWork.GetProfit();
            foreach (var resource in deadaptationWork.StartingProfit)
            {
                // The row maximum is rounded down, so a starting amount of 7.6 gives a row capped
                // at 7.
                constructionPanel.AddCycle(resource.Key, Mathf.Floor(resource.Value));
            }
        }

        private void Clear()
        {
            if (_deadaptWork == null)
                return;

            _deadaptWork.OnProfitChanged -= UpdateResources;
            _deadaptWork = null;
        }

        protected override void OnDeleted()
        {
            // When the work has progress, deleting switches to the paused layout with Resume, and
            // the panel stays bound to the work.
            if (_deadaptWork.Progress > 0)
            {
                scavengingPanel.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                resumeButton.gameObject.SetActive(true);
                header.SetArrowsVisibility(false);
                _deadaptWork.DeleteWork();
            }
            else
            {
                // Copied to a local so DeleteWork still reaches the work after base.OnDeleted
                // runs, even if that clears _deadaptWork.
                var deadaptWork = _deadaptWork;
                base.OnDeleted();    
                deadaptWork.DeleteWork();
            }
        }

        protected void OnResumed()
        {
            _deadaptWork.ResumeWork();
            deleteButton.gameObject.SetActive(true);
            resumeButton.gameObject.SetActive(false);
            header.SetArrowsVisibility(true);
            scavengingPanel.SetActive(true);
            // SetPanelLooping receives _structure, which is set by PreparePanel through
            // SetStructure.
            SetPanelLooping(_deadaptationWorkController, _structure);
        }
    }
}
