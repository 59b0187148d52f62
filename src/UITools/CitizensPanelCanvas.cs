/*
 * Keeps the citizens panel's counters and its open or closed state in step with the game. Inject
 * hands the workers panel its tab, signal bus and labels. Start fills the panel, then subscribes
 * to static work and squad events and to house-assigner and citizen events. Each handler pushes
 * fresh numbers into the workers panel. OnDestroy removes the work, squad, house and citizen
 * handlers again. A tab click toggles the panel, and HidePeoplePanel closes it only when it is
 * open.
 */
using System;
using DG.Tweening;
using Gameplay.Buildings;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Workers.WorkSystem;
using UI;
using UI.AreaWork;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ScriptableObjectScripts.UI;
using Controllers.CharacterLogic;
using UI.TabSystem;

namespace UITools
{
    public class CitizensPanelCanvas : HiddenUIObject
    {
        [SerializeField] private TabElements peopleTab;
        [SerializeField] private WorkersPanelController workersPanel;
        [SerializeField] private Button closePeoplePanelBtn;
        [SerializeField] private AreaWorkButton areaWorkButton;
        [SerializeField] private WorkersPanelData labelsData;
        [SerializeField] private ComplexWindowAnimator complexWindowAnimator;
        
        [Inject] private AreaWorkMenuCanvas _areaWorkMenu;
        [Inject] private BuildingMenuCanvas _buildingMenuCanvas;
        [Inject] private HouseAssigner _houseAssigner;
        [Inject] private CitizensController _citizensController;

        /// <summary>
        /// True while the panel is shown. Tab clicks flip it, and HidePeoplePanel clears it and
        /// uses it to skip hiding a panel that is already closed.
        /// </summary>
        private bool _isOpen;


        [Inject]
        public virtual void Inject(SignalBus signalBus)
        {
            workersPanel.Init(peopleTab, signalBus, labelsData);
            signalBus.Subscribe<SoldiersAmountChangedSignal>(OnSoldierRemoved);
        }

        private void Start()
        {
            peopleTab.Init(null);
            workersPanel.FillContainer();
            workersPanel.SetDaysToChildMature(_citizensController.GetDaysToChildMatures());
            
            // These are static events that outlive this canvas, so the matching removals in
            // OnDestroy keep a destroyed panel from being called.
            WorkController.OnAvailableWorkersCountChange += workersPanel.SetUnemployedCount;
            SquadsController.OnNewSquadSpawned += OnNewSquadSpawnedHandle;
            SquadsController.OnSquadRemoved += OnSquadRemovedHandle;

            HidePeoplePanel();

            closePeoplePanelBtn.onClick.AddListener(HidePeoplePanel);
            peopleTab.InteractableButton.EventTriggerComponent.OnPointerClickAction += OnClickButtonHandler;


            complexWindowAnimator.AddCanvasGroup(workersPanel.CanvasGroup);

            _houseAssigner.OnWorkersReassigned += OnCitizensHousesReassigned;
            _citizensController.OnCitizenAdded += OnCitizenAddedOrMatured;
            _citizensController.OnCitizenRemoved += OnCitizensChanged;
            _citizensController.OnCitizenMatured += OnCitizenAddedOrMatured;
            _citizensController.OnCitizensAged += OnCitizensAged;
        }

        private void OnDestroy()
        {
            WorkController.OnAvailableWorkersCountChange -= workersPanel.SetUnemployedCount;
            SquadsController.OnNewSquadSpawned -= OnNewSquadSpawnedHandle;
            SquadsController.OnSquadRemoved -= OnSquadRemovedHandle;
            _houseAssigner.OnWorkersReassigned -= OnCitizensHousesReassigned;
            _citizensController.OnCitizenAdded -= OnCitizenAddedOrMatured;
            _citizensController.OnCitizenRemoved -= OnCitizensChanged;
            _citizensController.OnCitizenMatured -= OnCitizenAddedOrMatured;
            _citizensController.OnCitizensAged -= OnCitizensAged;
        }

        /// <summary>
        /// Closes the area-work menu and the building button first, then flips the open state. For
        /// example, a closed panel becomes open and plays its show animation, while a second click
        /// closes it and highlights the area-work button.
        /// </summary>
        private void OnClickButtonHandler(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _areaWorkMenu.CloseAreaWorkMenu();
            _buildingMenuCanvas.DeactivateBuildingButton();
            
            _isOpen = !_isOpen;
            OnChangeVisibility(_isOpen);

            if (!_isOpen)
            {
                areaWorkButton.Highlight();
            }
        }

        /// <summary>
        /// A new squad takes members from the workforce, so both the squad list and the free-worker
        /// count come from WorkController's current static value.
        /// </summary>
        private void OnNewSquadSpawnedHandle(Group squad)
        {
            workersPanel.SetSquadMembers();
            workersPanel.SetUnemployedCount(WorkController.AvailableWorkersCount);
        }

        private void OnCitizensHousesReassigned()
        {
            workersPanel.SetHomelessCount(_houseAssigner.GetHomelessCount());
        }
        
        /// <summary>
        /// Added and matured characters go through the same recount as removals.
        /// </summary>
        private void OnCitizenAddedOrMatured(Character newCharacter)
        {
            OnCitizensChanged(newCharacter.IsChild);
        }

        private void OnCitizensAged()
        {
            workersPanel.SetDaysToChildMature(_citizensController.GetDaysToChildMatures());
        }

        /// <summary>
        /// All three values are read fresh from the citizens controller, so any add, removal or
        /// maturing gives the same up-to-date totals.
        /// </summary>
        private void OnCitizensChanged(bool isChild)
        {
            workersPanel.SetChildrenCount(CitizensController.ChildrenCount);
            workersPanel.SetAllCitizensCount(CitizensController.CitizensCount);
            workersPanel.SetDaysToChildMature(_citizensController.GetDaysToChildMatures());
        }

        /// <summary>
        /// Removing a squad returns members to the workforce, so the same two values are refreshed
        /// as on spawn.
        /// </summary>
        private void OnSquadRemovedHandle(Group squad)
        {
            workersPanel.SetSquadMembers();
            workersPanel.SetUnemployedCount(WorkController.AvailableWorkersCount);
        }

        /// <summary>
        /// Only the squad member list is refreshed when the soldier count changes.
        /// </summary>
        private void OnSoldierRemoved(SoldiersAmountChangedSignal signal)
        {
            workersPanel.SetSquadMembers();
        }

        /// <summary>
        /// Bound to the close button. Resets the state, updates the area-work button and sets the
        /// tab panel to closed.
        /// </summary>
        public void HidePeoplePanel()
        {
            if (!_isOpen)
            {
                return;
            }

            _isOpen = false;
            OnChangeVisibility(_isOpen);
            peopleTab.ChangePanelState(false);
        }

        /// <summary>
        /// The area-work button's active state follows the visibility. The show animation runs only
        /// when the panel becomes visible.
        /// </summary>
        private void OnChangeVisibility(bool visibility)
        {
            areaWorkButton.SetActiveState(visibility);
            
            if (visibility == true)
            {
                complexWindowAnimator.MakeShowAnim();
            }
        }
    }
}
