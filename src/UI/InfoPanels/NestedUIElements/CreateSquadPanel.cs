/*
 * Drives a create-squad button for a building. Its enabled state and tooltip are recomputed when
 * squads spawn or are removed, when the squad cap changes, or when available workers change. A
 * click clears the current selection, fires a squad-creation signal for the building, turns its
 * civilians into a squad through the creator and selects that squad. The click listener is added
 * on each building show and removed on panel close, while the event subscriptions made at
 * injection last until the object is destroyed.
 */
using Game;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Player;
using Gameplay.Units.Workers.WorkSystem;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Zenject;

namespace UI.InfoPanels.NestedUIElements
{
	public class CreateSquadPanel : ModulePanelWithStructure
	{
		[SerializeField] private Button newSquadButton;
		[SerializeField] private string buttonTooltipId;
		[SerializeField] private string noWorkersText;
		[SerializeField] private string maxSquadReachedText;
		[SerializeField] private TooltipTriggerUI _tooltipTriggerUI;
		[SerializeField] private TextMeshProUGUI _buttonText;
		[SerializeField] private DisabledButtonResolver disabledButtonResolver;

		[Inject] private SquadsController _squadsController;
		[Inject] private SquadsCreator _squadsCreator;

		private const string CreateSquadKey = "Code.infoPanels.label.createNewSquad";
		/// <summary>
		/// The text is looked up on every access, so it follows the current language each time a
		/// building is shown.
		/// </summary>
		private string _createSquadText => Language.LEManager.Get(CreateSquadKey);
		private SignalBus _signalBus;
		private WorkController _workController;
		private SquadsConfig _squadsConfig;
		private Building _building;

		[Inject]
		private void Construct(SignalBus signalBus, WorkController workController)
		{
			_signalBus = signalBus;
			_workController = workController;
			// Some of these events are static on their classes and others belong to the injected
			// instances. OnDestroy removes the same five handlers.
			SquadsController.OnNewSquadSpawned += UpdateButton;
			SquadsController.OnSquadRemoved += UpdateButton;
			_squadsController.OnMaxSquadCountChange += UpdateButton;
			WorkController.OnAvailableWorkersCountChange += UpdateButton;
			_workController.OnAvailableWorkerInsideEnterableChange += UpdateButton;
			
			// Null can only bind to the Group overload, which forwards to the parameterless
			// refresh and sets an initial state before any event fires.
			UpdateButton(null);
		}

		private void OnDestroy()
		{
			SquadsController.OnNewSquadSpawned -= UpdateButton;
			SquadsController.OnSquadRemoved -= UpdateButton;
			_squadsController.OnMaxSquadCountChange -= UpdateButton;
			WorkController.OnAvailableWorkersCountChange -= UpdateButton;
			_workController.OnAvailableWorkerInsideEnterableChange -= UpdateButton;
		}

		/// <summary>
		/// The int and Group overloads exist so that each event's signature can reach the same
		/// parameterless refresh.
		/// </summary>
		private void UpdateButton(int workersCount)
		{
			UpdateButton();
		}

		private void UpdateButton(Group group)
		{
			UpdateButton();
		}

		private void UpdateButton()
		{
			// The cap check comes first, so when the cap is reached and no workers are free, the
			// tooltip reports the cap. For example, 3 squads against a maximum of 3 disables the
			// button even when workers are available.
			bool isMaxSquad = SquadsController.AllSquadCount >= _squadsController.MaxSquadToCreateCount;
			bool hasNoWorkers = _workController.AvailableWorkers.Count == 0;
			

			if (isMaxSquad)
			{
				_tooltipTriggerUI.SetId(maxSquadReachedText);
				newSquadButton.interactable = false;
			}
			else if (hasNoWorkers)
			{
				_tooltipTriggerUI.SetId(noWorkersText);
				newSquadButton.interactable = false;
			}
			else
			{
				_tooltipTriggerUI.SetId(buttonTooltipId);
				newSquadButton.interactable = true;
			}

			// The resolver is told to update only after the button's interactable flag has been
			// decided.
			disabledButtonResolver.UpdateState();
		}
		
		public override void ShowModuleWithStructure(Structure structure)
		{
			// For any other kind of structure nothing changes: no listener is added and _building
			// keeps its earlier value.
			if (structure is Building building)
			{
				_building = building;
				
				newSquadButton.onClick.AddListener(SendCreateSquadSignal);
				_buttonText.text = _createSquadText;
				UpdateButton(null);
			}
		}

		private void SendCreateSquadSignal()
		{
			_signalBus.Fire<ClearAllSelectedObjectsSignal>();
			_signalBus.Fire(new CreateSquadSignal(_building, true));
			// The squad returned by the creator is selected right after the first signal cleared
			// the previous selection.
			_squadsCreator.TransformCiviliansToSquadAtBuilding(_building).SelectionHandler.Select(true);
		}

		public override void OnPanelClose()
		{
			// This removes every listener on the button, not only the one added on show, so
			// repeated shows do not stack click handlers.
			newSquadButton.onClick.RemoveAllListeners();
		}
	}
}
