/*
 * Builds and updates the citizens and workers panel. FillContainer creates one WorkersLabel for
 * each Employment value except Elderly and places it in the statistics or professions container.
 * Each label is keyed by employment in a dictionary, and the count setters write into these
 * labels. The static WorkBase.OnWorkplaceActivate event sends each newly active work to the label
 * for its employment. Init must come before FillContainer, which reads _labelsData, and
 * FillContainer must come before any setter or activation event, because _labels stays null until
 * then.
 */
using System.Collections.Generic;
using Gameplay.Units;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem;
using Language;
using ScriptableObjectScripts.UI;
using TMPro;
using UI.TabSystem;
using UnityEngine;
using Zenject;

public class WorkersPanelController : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI unemployedCount;

	[SerializeField]
	private CanvasGroup canvasGroup;

	[SerializeField]
	private Transform statisticsContainer;

	[SerializeField]
	private Transform professionsContainer;

	/// <summary>
	/// Info rows get a single element holding the enum's default value.
	/// </summary>
	private readonly ScriptableObjectScripts.UI.WorkersLabelElement[] _infoLabelElements = new ScriptableObjectScripts.UI.WorkersLabelElement[1];

	/// <summary>
	/// Interactive rows get a counter plus add, remove, remove-all and set-max controls.
	/// </summary>
	private readonly ScriptableObjectScripts.UI.WorkersLabelElement[] _interactiveLabelElements = new ScriptableObjectScripts.UI.WorkersLabelElement[5]
	{
		ScriptableObjectScripts.UI.WorkersLabelElement.Count,
		ScriptableObjectScripts.UI.WorkersLabelElement.Add,
		ScriptableObjectScripts.UI.WorkersLabelElement.Remove,
		ScriptableObjectScripts.UI.WorkersLabelElement.RemoveAll,
		ScriptableObjectScripts.UI.WorkersLabelElement.SetMax
	};

	private string _childrenText;

	private string _homelessText;

	private const string childrenTranslationKey = "Code.citizensPanel.children";

	private const string homelessTranslationKey = "Code.citizensPanel.homeless";

	private WorkersPanelData _labelsData;

	private Dictionary<ScriptableObjectScripts.UI.Employment, WorkersLabel> _labels;

	private SignalBus _signalBus;

	public CanvasGroup CanvasGroup => canvasGroup;

	private void Awake()
	{
		// This subscription starts in Awake, so FillContainer has to run before any workplace
		// activates. Elderly has no dictionary entry to receive work.
		WorkBase.OnWorkplaceActivate += OnWorkplaceActivateListener;
		_childrenText = LEManager.Get("Code.citizensPanel.children");
		_homelessText = LEManager.Get("Code.citizensPanel.homeless");
	}

	private void Start()
	{
		// The panel object starts hidden once its first frame begins.
		base.gameObject.SetActive(value: false);
	}

	private void OnDestroy()
	{
		WorkBase.OnWorkplaceActivate -= OnWorkplaceActivateListener;
	}

	private void OnWorkplaceActivateListener(ScriptableObjectScripts.UI.Employment workplace, WorkBase work)
	{
		_labels[workplace].AddWork(work);
	}

	public void Init(TabElements peopleTab, SignalBus signalBus, WorkersPanelData labelsData)
	{
		_signalBus = signalBus;
		_labelsData = labelsData;
	}

	public void SetHomelessCount(int count)
	{
		// These statistic rows pass -1 as the maximum because they have no worker cap.
		_labels[ScriptableObjectScripts.UI.Employment.Homeless].RefreshCounter(count, -1);
	}

	public void SetChildrenCount(int count)
	{
		_labels[ScriptableObjectScripts.UI.Employment.Children].RefreshCounter(count, -1);
	}

	public void SetAllCitizensCount(int count)
	{
		_labels[ScriptableObjectScripts.UI.Employment.TotalCitizens].RefreshCounter(count, -1);
	}

	public void SetDaysToChildMature(int days)
	{
		// The "[x]" placeholder is replaced with the day count, so 5 days puts "5" into the
		// tooltip.
		_labels[ScriptableObjectScripts.UI.Employment.Children].SetTooltipText(_childrenText.Replace("[x]", days.ToString()));
	}

	public void SetUnemployedCount(int count)
	{
		// The Unemployed row's maximum is all workers plus all soldiers.
		_labels[ScriptableObjectScripts.UI.Employment.Unemployed].RefreshCounter(count, WorkersController.WorkersCount + SquadsController.SoldiersCount);
		UpdateUnemployedText();
	}

	private void UpdateUnemployedText()
	{
		// The text counts available workers, not the count passed in. For example, 4 available, 10
		// workers and 2 soldiers give "4/12 ".
		unemployedCount.text = WorkController.AvailableWorkersCount + "/" + (WorkersController.WorkersCount + SquadsController.SoldiersCount) + " ";
	}

	public void SetSquadMembers()
	{
		_labels[ScriptableObjectScripts.UI.Employment.SquadMember].RefreshCounter(SquadsController.SoldiersCount, -1);
		UpdateUnemployedText();
	}

	/// <summary>
	/// Fill whole container with <see cref="WorkersLabel" />
	/// </summary>
	public void FillContainer()
	{
		// The capacity comes from the label data count, although the loop visits every enum value.
		_labels = new Dictionary<ScriptableObjectScripts.UI.Employment, WorkersLabel>(_labelsData.labels.Count);
		// Labels are created in enum declaration order, which sets their order inside each
		// container.
		ScriptableObjectScripts.UI.Employment[] employments = (ScriptableObjectScripts.UI.Employment[])System.Enum.GetValues(typeof(ScriptableObjectScripts.UI.Employment));
		for (int i = 0; i < employments.Length; i++)
		{
			ScriptableObjectScripts.UI.Employment employment = employments[i];
			// Find yields the default value when no entry has this id, and the Equals check below
			// detects that.
			ScriptableObjectScripts.UI.WorkersLabel element = _labelsData.labels.Find((ScriptableObjectScripts.UI.WorkersLabel p) => p.id == employment);
			// Info rows are both statistics and rows without controls; isInfoRow also makes Init shrink
			// them.
			bool isInfoRow = employment == ScriptableObjectScripts.UI.Employment.TotalCitizens || employment == ScriptableObjectScripts.UI.Employment.Children || employment == ScriptableObjectScripts.UI.Employment.Elderly || employment == ScriptableObjectScripts.UI.Employment.Homeless || employment == ScriptableObjectScripts.UI.Employment.Unemployed || employment == ScriptableObjectScripts.UI.Employment.SquadMember;
			ScriptableObjectScripts.UI.WorkersLabelElement[] labelElements = (isInfoRow ? _infoLabelElements : _interactiveLabelElements);
			// Elderly is classified but then skipped, so it gets no label and no dictionary entry.
			if (employment == ScriptableObjectScripts.UI.Employment.Elderly)
			{
				continue;
			}
			WorkersLabel workersLabel;
			// Only these three rows go to the statistics container. Unemployed and SquadMember are
			// info rows but appear among the professions.
			if (employment == ScriptableObjectScripts.UI.Employment.TotalCitizens || employment == ScriptableObjectScripts.UI.Employment.Children || employment == ScriptableObjectScripts.UI.Employment.Homeless)
			{
				workersLabel = Object.Instantiate(_labelsData.LabelPrefab, statisticsContainer);
			}
			else
			{
				workersLabel = Object.Instantiate(_labelsData.LabelPrefab, professionsContainer);
			}
			// The label is registered even when its data is missing, so setters still find it, but
			// it stays uninitialised.
			_labels.Add(employment, workersLabel);
			if (!element.Equals(default(ScriptableObjectScripts.UI.WorkersLabel)))
			{
				// Children only has its tooltip enabled here. Its text arrives later through
				// SetDaysToChildMature.
				if (employment == ScriptableObjectScripts.UI.Employment.Children)
				{
					workersLabel.Init(LEManager.Get(element.name), _signalBus, labelElements, employment, element.icon, isInfoRow, showTooltip: true);
					continue;
				}
				if (employment == ScriptableObjectScripts.UI.Employment.Homeless)
				{
					workersLabel.Init(LEManager.Get(element.name), _signalBus, labelElements, employment, element.icon, isInfoRow, showTooltip: true);
					// Homeless gets a fixed localised tooltip right away.
					workersLabel.SetTooltipText(_homelessText);
					continue;
				}
				workersLabel.Init(LEManager.Get(element.name), _signalBus, labelElements, employment, element.icon, isInfoRow, showTooltip: false);
			}
			else
			{
				// The error names both the employment that has no entry and the data asset that
				// lacks it.
				Debug.LogError($"Add {employment} data to {_labelsData.name}");
			}
		}
	}
}
