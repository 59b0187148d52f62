/*
 * Shows a building's living-citizen count against its capacity, and can fill a container with one
 * numbered label per citizen. ShowModuleWithStructure stores the building, subscribes
 * RefreshModule to its citizen-list event and redraws at once. OnPanelClose removes that
 * subscription for the building currently stored. The capacity line is built from two sources:
 * RefreshModule counts the building's living citizens, while UpdateCapacity counts the labels
 * spawned here.
 */
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Utilities.Extensions;
using Language;
using TMPro;
using UnityEngine;

public class CitizensPanel : ModulePanelWithStructure
{
    [SerializeField] private TextMeshProUGUI capacityText;
    [SerializeField] private TextMeshProUGUI capacityLabel;
    [SerializeField] private CitizenLabel citizenInfoPanelPrefab;
    [SerializeField] private Transform peopleContainer;

    private Building _displayedBuilding;
    private readonly List<CitizenLabel> _citizens = new List<CitizenLabel>();

    // language
    private const string lcCapacityKey = "Code.infoPanels.label.livingQuartersCapacity";
    private string lcCapacityText;

    public override void OnPanelClose()
    {
        if (_displayedBuilding != null)
        {
            _displayedBuilding.OnCitizensListChange -= RefreshModule;
        }
    }

    private void RefreshModule(Building refreshingBuilding)
    {
        // Events from any other building are ignored. For example, 3 living citizens and a
        // capacity of 5 give "3 / 5".
        if (_displayedBuilding != null && _displayedBuilding == refreshingBuilding)
        {
            int capacity = _displayedBuilding.Draft.GetLivingCapacity(_displayedBuilding.Volume, _displayedBuilding.PartialBuildingHandler.CurrentPartialValue);
            capacityText.text = $"{_displayedBuilding.LivingCitizens.Count} / {capacity}";
        }
    }

    public void FillLivingCitizens(IReadOnlyList<Character> livingCitizens)
    {
        // Old labels are destroyed and the list is cleared first, so numbering restarts for each
        // call.
        peopleContainer.DestroyChildren();

        int num = 0;
        _citizens.Clear();
        foreach (var citizen in livingCitizens)
        {
            // The pre-increment makes the first citizen number 1.
            SpawnCitizenLabel(citizen, ++num);
        }
    }

    public void UpdateCapacity(int capacity)
    {
        capacityText.text = $"{_citizens.Count} / {capacity}";
    }

    private void Awake()
    {
        // The localized label is fetched once here, and ShowModuleWithStructure appends a colon to
        // it.
        lcCapacityText = LEManager.Get(lcCapacityKey);
    }

    private void SpawnCitizenLabel(Character worker, int number)
    {
        var newElement = Instantiate(citizenInfoPanelPrefab, peopleContainer);
        newElement.Init(worker);
        newElement.FillName(worker.Name);
        newElement.FillNumber(number);

        _citizens.Add(newElement);
    }

    public override void ShowModuleWithStructure(Structure structure)
    {
        if (structure is Building building)
        {
            _displayedBuilding = building;
            _displayedBuilding.OnCitizensListChange += RefreshModule;
            
            capacityLabel.text = lcCapacityText + ":";

            RefreshModule(building);
        }
    }
}
