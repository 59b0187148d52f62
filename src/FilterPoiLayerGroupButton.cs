/*
 * Adds a POI filter panel to a view-layer group button. Construct builds one FilterPoiTypeButton
 * under the container for each Active entry in the config and forwards every toggle to the signal
 * bus as a FilterPOIChangedSignal. The container is shown or hidden when this button is clicked,
 * and again whenever the layers controller reports an update, depending on whether the scavenge
 * group is active. Construct must run before any of this works, because it supplies the signal bus
 * and the layer subscription that OnDestroy removes.
 */
using Gameplay.MapLayers;
using Gameplay.ObjectOnMap.POI;
using ScriptableObjectScripts.UI;
using UI.ViewLayers;
using UnityEngine;
using Zenject;

public class FilterPoiLayerGroupButton : ViewLayerGroupButton
{
	[Header("POI Filter")]
	[SerializeField]
	private FilterPOIConfig filterPOIConfig;

	[SerializeField]
	private FilterPoiTypeButton filterButtonPrefab;

	[SerializeField]
	private GameObject filtersButtonsContainer;

	private FilterPoiTypeButton[] _filterPoiTypeButtons;

	private SignalBus _signalBus;

	private ViewLayersController _viewLayersController;

	public override void Construct(ILayersHandler layersHandler, ViewLayerGroup viewLayerGroup)
	{
		base.Construct(layersHandler, viewLayerGroup);
		// The bus is stored before InitializePoiTypesFilters, because the toggle handlers it
		// attaches fire through it.
		_signalBus = layersHandler.SignalBus;
		_viewLayersController = layersHandler.ViewLayersController;
		_viewLayersController.OnLayersUpdated += OnLayersUpdated;
		InitializePoiTypesFilters();
	}

	private void OnLayersUpdated(ViewLayersData data)
	{
		if (data.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup))
		{
			ShowFilters();
		}
		else
		{
			HideFilters();
		}
	}

	private void InitializePoiTypesFilters()
	{
		int count = filterPOIConfig.FilterPoiGroups.Count;
		// The array follows config indices, so slots for inactive entries stay null.
		_filterPoiTypeButtons = new FilterPoiTypeButton[count];
		Transform transform = filtersButtonsContainer.transform;
		for (int i = 0; i < count; i++)
		{
			FilterPoiGroupData filterPoiGroupData = filterPOIConfig.FilterPoiGroups[i];
			if (filterPoiGroupData.Active)
			{
				FilterPoiTypeButton filterPoiTypeButton = Object.Instantiate(filterButtonPrefab, transform);
				filterPoiTypeButton.Construct(filterPoiGroupData);
				// The handler is attached after the button's Construct has applied ActiveOnStart,
				// so that initial state is not relayed on the bus.
				filterPoiTypeButton.ActiveStateChanged += OnFilterPoiActiveStateChanged;
				_filterPoiTypeButtons[i] = filterPoiTypeButton;
			}
		}
		// Filters start hidden until a click selects the group or a layer update activates the
		// scavenge group.
		HideFilters();
	}

	private void OnFilterPoiActiveStateChanged(PoiArchetype archetype, bool state)
	{
		_signalBus.Fire(new FilterPOIChangedSignal(archetype, state));
	}

	protected override void HandleButtonClick()
	{
		base.HandleButtonClick();
		// _isSelected is read after the base handler runs, so it reflects the selection state
		// produced by this click.
		if (_isSelected)
		{
			ShowFilters();
		}
		else
		{
			HideFilters();
		}
	}

	private void ShowFilters()
	{
		filtersButtonsContainer.SetActive(true);
	}

	private void HideFilters()
	{
		filtersButtonsContainer.SetActive(false);
	}

	private void OnDestroy()
	{
		_viewLayersController.OnLayersUpdated -= OnLayersUpdated;
	}
}
