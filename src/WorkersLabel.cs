/*
 * One row of the workers panel. It shows a header, an icon, a hover colour, an optional tooltip
 * and a WorkplaceCountChanger. Works passed to AddWork are collected in a Workplace, and their
 * worker, maximum, done and deleted events keep the counter current. The changer's buttons become
 * worker assignments: adding fires AssignWorkersSignal for the most urgent work, and removing
 * takes a worker from the least urgent one. Awake wires the handlers, Init configures the row
 * afterwards, and OnDestroy unhooks both the changer and every work still held.
 */
using System;
using System.Linq;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem;
using ScriptableObjectScripts.UI;
using UI.Tooltips;
using UITools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class WorkersLabel : MonoBehaviour
{
	[SerializeField]
	private RectTransform _rectTransform;

	public ScriptableObjectScripts.UI.Employment Type { get; private set; }

	public WorkplaceCountChanger workersChanger;

	[SerializeField]
	private WorkersPanelData workersPanelData;

	[SerializeField]
	private TMPro.TextMeshProUGUI header;

	[SerializeField]
	private Image icon;

	[SerializeField]
	private Graphic[] graphicsToHighlight;

	[SerializeField]
	private EventTriggerComponent trigger;

	[SerializeField]
	private TooltipTriggerUI tooltip;

	private SignalBus _signalBus;

	private Workplace _workplace;

	private void Awake()
	{
		trigger.OnPointerEnterAction += OnPointerEnterHandler;
		trigger.OnPointerExitAction += OnPointerExitHandler;
		// The Workplace is created here so AddWork and OnDestroy can use its list even before
		// Init.
		_workplace = new Workplace();
		workersChanger.OnAdd += AddWorker;
		workersChanger.OnRemove += RemoveWorker;
		workersChanger.OnAddMax += AddMaxWorkers;
		workersChanger.OnAllRemove += RemoveAllWorkers;
	}

	private void OnDestroy()
	{
		workersChanger.OnAdd -= AddWorker;
		workersChanger.OnRemove -= RemoveWorker;
		workersChanger.OnAddMax -= AddMaxWorkers;
		workersChanger.OnAllRemove -= RemoveAllWorkers;
		if (_workplace.works.Count == 0)
		{
			return;
		}
		foreach (WorkBase work in _workplace.works)
		{
			work.OnWorkerAdded -= OnWorkerAddedOrRemoved;
			work.OnWorkerRemoved -= OnWorkerAddedOrRemoved;
			work.OnMaxWorkerChange -= OnMaxWorkersChanged;
			work.OnDone -= OnFinishWork;
			work.OnDeleted -= OnFinishWork;
		}
	}

	public void Init(string name, SignalBus signalBus, WorkersLabelElement[] elements, ScriptableObjectScripts.UI.Employment employment, Sprite icon, bool shorter, bool showTooltip)
	{
		Type = employment;
		header.text = name;
		workersChanger.Build(elements);
		_signalBus = signalBus;
		this.icon.sprite = icon;
		if (showTooltip)
		{
			tooltip.Init();
		}
		if (shorter)
		{
			// A shorter row keeps its width and takes three fifths of its height, so 50 becomes
			// 30.
			_rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, 3f * _rectTransform.sizeDelta.y / 5f);
		}
	}

	public void SetTooltipText(string newText)
	{
		tooltip.SetId(newText);
		tooltip.RefreshIfDisplayed();
	}

	public void RefreshCounter(int allWorkersCount, int allMaxWorkers)
	{
		workersChanger.UpdateWorkersCounter(allWorkersCount, allMaxWorkers);
	}

	public void AddWork(WorkBase work)
	{
		// A null work adds nothing but still refreshes the counter.
		if (work != null)
		{
			_workplace.works.Add(work);
			work.OnWorkerRemoved += OnWorkerAddedOrRemoved;
			work.OnWorkerAdded += OnWorkerAddedOrRemoved;
			work.OnMaxWorkerChange += OnMaxWorkersChanged;
			work.OnDone += OnFinishWork;
			work.OnDeleted += OnFinishWork;
		}
		RefreshCounter();
	}

	private void OnPointerEnterHandler(PointerEventData eventData)
	{
		header.color = workersPanelData.SelectedLabelHeaderColor;
		for (int i = 0; i < graphicsToHighlight.Length; i++)
		{
			graphicsToHighlight[i].color = workersPanelData.SelectedLabelColor;
		}
	}

	private void OnPointerExitHandler(PointerEventData eventData)
	{
		header.color = workersPanelData.NormalLabelColor;
		for (int i = 0; i < graphicsToHighlight.Length; i++)
		{
			graphicsToHighlight[i].color = workersPanelData.NormalLabelColor;
		}
	}

	private void AddWorker()
	{
		// With no works, the add button does nothing.
		if (_workplace.works.Count != 0)
		{
			_signalBus.Fire(new AssignWorkersSignal(_workplace.GetMostUrgentWork(), 1));
		}
	}

	private void RemoveWorker()
	{
		WorkBase leastUrgentWork = _workplace.GetLeastUrgentWork();
		// GetLeastUrgentWork may return null, and then nothing is removed.
		leastUrgentWork?.RemoveWorker();
	}

	private void AddMaxWorkers()
	{
		// The snapshot guards the loop. Each iteration lowers it by one, and the loop continues
		// only while the real count drops in step. For example, with 3 available workers a fire
		// that assigns a worker leaves the count at 2, matching the snapshot, so the loop goes on.
		// If the fire does not assign one, the count stays at 3 against a snapshot of 2, and the
		// loop stops instead of spinning.
		int availableWorkersCount = WorkController.AvailableWorkersCount;
		// The loop also ends once no workers are free or every work is at its MaxWorkers.
		while (WorkController.AvailableWorkersCount > 0 && _workplace.works.Any((WorkBase p) => p.Workers.Count < p.MaxWorkers) && availableWorkersCount == WorkController.AvailableWorkersCount)
		{
			_signalBus.Fire(new AssignWorkersSignal(_workplace.GetMostUrgentWork(), 1));
			availableWorkersCount--;
			LogPrinter.PrintLogEditor("Add worker to most urgent work", null);
		}
	}

	private void RemoveAllWorkers()
	{
		foreach (WorkBase work in _workplace.works)
		{
			// Null entries in the list are skipped.
			work?.RemoveAllWorkers();
		}
	}

	private void OnFinishWork(WorkBase work)
	{
		// Both finishing and deletion drop the work, so its workers and slots leave the totals.
		_workplace.works.Remove(work);
		RefreshCounter();
	}

	private void OnWorkerAddedOrRemoved(Character worker)
	{
		RefreshCounter();
	}

	private void OnMaxWorkersChanged(int old, WorkBase work)
	{
		RefreshCounter();
	}

	private void RefreshCounter()
	{
		// The Unemployed row is never recomputed from its works. Its counter changes only through
		// the public overload that takes explicit counts.
		if (Type != ScriptableObjectScripts.UI.Employment.Unemployed)
		{
			// The totals are the sums over all works held by this row.
			workersChanger.UpdateWorkersCounter(_workplace.GetAllWorkersCount(), _workplace.GetAllMaxWorkers());
		}
	}
}
