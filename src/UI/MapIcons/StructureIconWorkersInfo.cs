/*
 * Shows a "current/maximum" workers label over a structure icon when the structure is completed,
 * has a production or research module, and the full-info view layer group is active. Initialize
 * subscribes to the structure's state changes and destruction and to view layer updates, then
 * applies the current state at once. When the state becomes Completed, SetWork subscribes to the
 * structure's current work and copies its worker counts into the text; Constructing drops the work
 * and hides the label. Visibility goes through SetActiveState, which shows the label only when
 * asked to, when the layer is on and when a work exists; Dispose removes the subscriptions.
 */
using Gameplay.MapLayers;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Player.Workers.WorkSystem;
using ScriptableObjectScripts.UI;
using TMPro;
using UnityEngine;
using Zenject;

namespace UI.MapIcons
{
    public class StructureIconWorkersInfo : MonoBehaviour
    {
        [SerializeField] private TextMeshPro workersText;

        /// <summary>
        /// Cached counts shown as "current/max"; for example, 2 and 5 are shown as "2/5".
        /// </summary>
        private int _maxWorkersCount;
        private int _currentWorkersCount;

        /// <summary>
        /// Last known state of the full-info layer group, used to skip layer updates that change
        /// nothing.
        /// </summary>
        private bool _isLayerActive;
        /// <summary>
        /// Tracks whether this GameObject was last set active, so SetActiveState can skip requests
        /// that change nothing.
        /// </summary>
        private bool _isInfoActive;
        
        private Structure _structure;
        private WorkBase _currentWork;
        
        private ViewLayersController _viewLayersController;

        private bool HasWork => _currentWork != null;

        /// <summary>
        /// Starts hidden until a state change or layer update asks for the label.
        /// </summary>
        void Awake()
        {
            Activate(false);
        }

        [Inject]
        private void Inject(ViewLayersController viewLayersController)
        {
            _viewLayersController = viewLayersController;
        }

        /// <summary>
        /// Ignores updates where the full-info group's state did not change; otherwise it stores
        /// the new state and re-checks visibility.
        /// </summary>
        private void OnLayersChange(ViewLayersData data)
        {
            bool isActive = data.IsLayerGroupActive(ViewLayerGroupId.FullInfoGroup);
            if (_isLayerActive == isActive) return;

            _isLayerActive = isActive;
            
            SetActiveState(isActive);
        }

        /// <summary>
        /// Structures without a production or research module get no subscriptions and no stored
        /// reference, but OnStateChanged still runs once and hides the label for them. The layer
        /// state is read from the static ViewLayersController data, so the first check is right
        /// before any update arrives.
        /// </summary>
        public void Initialize(Structure structure)
        {
            if (HasCreationModules(structure))
            {
                _viewLayersController.OnLayersUpdated += OnLayersChange;
                _isLayerActive =
                    ViewLayersController.ViewLayersData.IsLayerGroupActive(ViewLayerGroupId.FullInfoGroup);
                
                _structure = structure;
                _structure.StateMachine.OnStateChanged += OnStateChanged;
                _structure.OnStructureDestroyed += OnStructureDestroyed;
            }
            
            OnStateChanged(structure);
        }

        private void OnStructureDestroyed(Structure arg1, DestroyReason arg2)
        {
            Dispose();
        }

        /// <summary>
        /// States other than Constructing and Completed leave the work and visibility unchanged.
        /// </summary>
        private void OnStateChanged(Structure structure)
        {
            
            if (!structure.Draft.HasProductionModule && !structure.Draft.HasResearchModule)
            {
                SetActiveState(false);
                return;
            }
            
            switch (structure.StateMachine.CurrentState.StateType)
            {
                case StructureStateType.Constructing:
                    SetWork(null);
                    SetActiveState(false);
                    break;
                case StructureStateType.Completed:
                    SetWork(structure.CurrentWork);
                    SetActiveState(true);
                    break;
            }
        }

        private bool HasCreationModules(Structure structure)
        {
            return structure.Draft.HasProductionModule || structure.Draft.HasResearchModule;
        }

        /// <summary>
        /// Unsubscribes from the previous work only when it differs from the new one; a null work
        /// hides the label directly.
        /// </summary>
        private void SetWork(WorkBase work)
        {
            if (_currentWork != work && _currentWork != null)
            {
                _currentWork.OnWorkersCountChange -= OnWorkersCountChange;
                _currentWork.OnMaxWorkerChange -= OnMaxWorkerChange;
            }

            _currentWork = work;

            if (_currentWork == null)
            {
                Activate(false);
                return;
            }
            
            SetCurrentWork();
        }

        /// <summary>
        /// Subscribes to count changes and sets both counts from the work before drawing the text.
        /// </summary>
        private void SetCurrentWork()
        {
            _currentWork.OnWorkersCountChange += OnWorkersCountChange;
            _currentWork.OnMaxWorkerChange += OnMaxWorkerChange;

            _currentWorkersCount = _currentWork.Workers.Count;
            _maxWorkersCount = _currentWork.MaxWorkers;

            UpdateWorkersText();
            SetActiveState(true);
        }

        /// <summary>
        /// Reads the count from the work's Workers list rather than from the value passed in.
        /// </summary>
        private void OnWorkersCountChange(WorkBase work, int workersCount)
        {
            _currentWorkersCount = work.Workers.Count;
            UpdateWorkersText();
        }
        
        /// <summary>
        /// Uses the value passed in as the new maximum.
        /// </summary>
        private void OnMaxWorkerChange(int workersCount, WorkBase work)
        {
            _maxWorkersCount = workersCount;
            UpdateWorkersText();
        }

        private void UpdateWorkersText()
        {
            workersText.text = $"{_currentWorkersCount}/{_maxWorkersCount}";
        }

        /// <summary>
        /// Hiding always succeeds; showing needs the request, an active layer and a current work,
        /// otherwise the label is hidden. For example, a Completed structure with the layer off
        /// stays hidden until OnLayersChange turns the layer on.
        /// </summary>
        private void SetActiveState(bool activate)
        {
            if (activate == _isInfoActive) return;

            if (ShouldActivate(activate))
            {
                Activate(true);
                return;
            }
            
            Activate(false);
        }

        private bool ShouldActivate(bool activate)
        {
            return activate && _isLayerActive && HasWork;
        }

        /// <summary>
        /// Returns without effect when gameObject compares equal to null, as Unity's equality does
        /// for destroyed objects; otherwise it updates the flag and the active state together.
        /// </summary>
        private void Activate(bool activate)
        {
            if (gameObject == null) return;
            
            _isInfoActive = activate;
            gameObject.SetActive(activate);
        }

        private void OnValidate()
        {
        }

        /// <summary>
        /// Unsubscribes from the structure and from the layer controller. It runs on structure
        /// destruction and again in OnDestroy, and clearing _structure keeps the second call from
        /// unsubscribing from the structure twice.
        /// </summary>
        private void Dispose()
        {
            if (_structure != null)
            {
                _structure.OnStructureDestroyed -= OnStructureDestroyed;
                _structure.StateMachine.OnStateChanged -= OnStateChanged;
                _structure = null;
            }

            if (_viewLayersController != null)
            {
                _viewLayersController.OnLayersUpdated -= OnLayersChange;
            }
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
