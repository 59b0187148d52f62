/*
 * Shows and changes the number of workers on a structure's work. ShowModuleWithStructure picks the
 * work: defence work, current work or build work. SetWork moves the event subscriptions from the
 * previous work to the new one. The add, remove, fill and clear buttons act on that work:
 * additions are sent as AssignWorkersSignal through SignalBus, and removals are called on the work
 * directly. The counter label refreshes from the work's events.
 */
using System;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.InfoPanels
{
    public class WorkersCountChanger : ModulePanelWithStructure
    {
        [SerializeField]
        private Button addWorkerBtn;

        [SerializeField]
        private Button removeWorkerBtn;

        [SerializeField]
        private Button setMaxWorkersBtn;

        [SerializeField]
        private Button removeAllWorkersBtn;

        [SerializeField]
        private TextMeshProUGUI workersCountLabel;
        
        [SerializeField]
        private TextMeshProUGUI panelLabel;
        
        /// <summary>
        /// The bound work; every button handler returns early when it is null.
        /// </summary>
        private WorkBase _work;

        private const string assignedWorkersKey = "Code.infoPanels.label.workers";
        private string assignedWorkersText;
        
        /// <summary>
        /// Also assigned directly by NewStructurePanelInfo.Inject.
        /// </summary>
        [Inject]
        public SignalBus SignalBus;
        
        #region Unity methods

        private void Awake()
        {
            addWorkerBtn.onClick.AddListener(Add);
            removeWorkerBtn.onClick.AddListener(Remove);
            setMaxWorkersBtn.onClick.AddListener(AddMaxWorkers);
            removeAllWorkersBtn.onClick.AddListener(RemoveAllWorkers);
            
            assignedWorkersText = Language.LEManager.Get(assignedWorkersKey);
            panelLabel.text = assignedWorkersText + ":";
        }

        #endregion
        
        /// <summary>
        /// Sets work to which workers will be added.
        /// </summary>
        public void SetWork(WorkBase work)
        {
            // unsubscribe from events of previous work
            if (_work != null)
            {
                _work.OnWorkerRemoved -= OnWorkerAddedOrRemoved;
                _work.OnWorkerAdded -= OnWorkerAddedOrRemoved;
                _work.OnMaxWorkerChange -= OnMaxWorkersChanged;
            }

            _work = work;

            if (work == null)
            {
                return;
            }
            
            // Subscribe to new work callbacks
            _work.OnWorkerRemoved += OnWorkerAddedOrRemoved;
            _work.OnWorkerAdded += OnWorkerAddedOrRemoved;
            _work.OnMaxWorkerChange += OnMaxWorkersChanged;

            UpdateWorkersCounter();
        }

        private void Add()
        {
            if(_work == null)
                return;
            
            SignalBus.Fire(new AssignWorkersSignal(_work, 1));
        }

        private void Remove()
        {
            if(_work == null)
                return;
            
            _work.RemoveWorker();
        }

        private void AddMaxWorkers()
        {
            // Requests only the missing count: a maximum of 5 with 3 assigned sends 2.
            if(_work != null)
                SignalBus.Fire(new AssignWorkersSignal(_work, _work.MaxWorkers - _work.Workers.Count));
        }
        
        private void RemoveAllWorkers()
        {
            if(_work != null)
                _work.RemoveAllWorkers();
        }

        /// <summary>
        /// Unsubscribes but keeps _work, so a later SetWork unsubscribes again without harm.
        /// OnDestroy also runs this.
        /// </summary>
        public override void OnPanelClose()
        {
            if (_work == null) return;
            
            _work.OnWorkerAdded -= OnWorkerAddedOrRemoved;
            _work.OnWorkerRemoved -= OnWorkerAddedOrRemoved;
            _work.OnMaxWorkerChange -= OnMaxWorkersChanged;
        }

        private void OnDestroy()
        {
            OnPanelClose();
        }

        private void OnMaxWorkersChanged(int old, WorkBase work)
        {
            UpdateWorkersCounter();
        }

        private void OnWorkerAddedOrRemoved(Character worker)
        {
            UpdateWorkersCounter();
        }

        /// <summary>
        /// Formats the label as assigned / max, for example 3 / 5. _work must be non-null here.
        /// </summary>
        private void UpdateWorkersCounter()
        {
            workersCountLabel.text = _work.Workers.Count + " / " + _work.MaxWorkers;
        }

        public override void ShowModuleWithStructure(Structure structure)
        {
            // An unfinished structure shows its build work. A finished defensible structure shows
            // its defence work instead of CurrentWork.
            if (structure.IsDone)
            {
                if (structure is IDefensible defensible)
                {
                    SetWork(defensible.DefenseWork);
                    return;
                }

                // When a finished structure has no current work, no work stays bound.
                SetWork(structure.CurrentWork);
                if (structure.CurrentWork == null)
                {
                    // SetWork(null) returns before updating the counter, so the old text is
                    // cleared here.
                    workersCountLabel.text = string.Empty;
                }

                return;
            }


            SetWork(structure.BuildWork);
        }
    }
}
