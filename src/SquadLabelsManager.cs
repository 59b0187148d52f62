/*
 * Maps each squad Group to its label and mirrors the squad's selection onto that label. Register
 * and Unregister also add and remove the selection handlers, and each renumbers every label's
 * emblem from 1.
 */
using System.Collections.Generic;
using Gameplay.Units;
using System.Linq;
using UI;
using UnityEngine;

public class SquadLabelsManager : MonoBehaviour
{
    private readonly Dictionary<Group, SquadLabel> _labels = new Dictionary<Group, SquadLabel>();
    
    public void Register(SquadLabel label)
    {
        // Dictionary.Add throws on a squad that is already registered, before the handlers are
        // attached, so no handler is subscribed twice.
        _labels.Add(label.Squad, label);
        label.Squad.SelectionHandler.OnSelected += OnSquadSelected;
        label.Squad.SelectionHandler.OnUnselected += OnSquadUnselected;
        RefreshSquadLabelsID();
    }
    
    public void Unregister(SquadLabel label)
    {
        label.Squad.SelectionHandler.OnSelected -= OnSquadSelected;
        label.Squad.SelectionHandler.OnUnselected -= OnSquadUnselected;
        _labels.Remove(label.Squad);
        RefreshSquadLabelsID();
    }
    public SquadLabel GetLabel(Group squad)
    {
        // An unregistered squad returns null, and OnSquadUnselected then skips it through the
        // null-conditional call.
        if (_labels.ContainsKey(squad))
            return _labels[squad];
        return null;
    }

    private void OnSquadSelected(Group obj)
    {
        foreach (var pair in _labels)
            if (pair.Key == obj)
            {
                pair.Value.Select();
            }
    }

    private void OnSquadUnselected(Group obj)
    {
        var label = GetLabel(obj);
        label?.Unselect();
    }

    private void RefreshSquadLabelsID()
    {
        // Numbers the labels in the dictionary's enumeration order; with three labels they get 1,
        // 2 and 3, and after one is removed the other two get 1 and 2.
        for (var i = 0; i < _labels.Count; i++)
            _labels.Values.ElementAt(i).SetEmblemID(i + 1);
    }
}
