/*
 * Holds a set of group stances keyed by id, each with an on/off state; stances must be added
 * before their state can be set, and any group using this component has at least one stance.
 * Lookups for unknown ids return false instead of failing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Units {
  public class StancesHandler : MonoBehaviour {
    public bool UseStances => _currentStances.Count > 0;
    public Dictionary<GroupStanceId, GroupStance> Stances => _currentStances;

    private readonly Dictionary<GroupStanceId, GroupStance> _currentStances = new Dictionary<GroupStanceId, GroupStance>();

    public event Action OnStancesLoaded;
    
    /// <summary>
    /// Adding an id that is already present does nothing, so the existing stance keeps its state.
    /// </summary>
    public void AddStance(GroupStanceId groupStanceId) {
      if (!_currentStances.ContainsKey(groupStanceId)) {
        _currentStances.Add(groupStanceId, new GroupStance(groupStanceId));
      }
    }

    /// <summary>
    /// Ids that were never added are ignored.
    /// </summary>
    public void SetStateToStance(GroupStanceId groupStanceId, bool isActive) {
      if (_currentStances.ContainsKey(groupStanceId)) {
        _currentStances[groupStanceId].SetState(isActive);
      }
    }

    /// <summary>
    /// OnStancesLoaded fires once per stance loaded, not once for the whole set.
    /// </summary>
    public void AddLoadedStance(GroupStanceId groupStanceId, bool state) {
      AddStance(groupStanceId);
      SetStateToStance(groupStanceId, state);
      OnStancesLoaded?.Invoke();
    }

    public bool IsActive(GroupStanceId id) {
      return _currentStances.ContainsKey(id) && _currentStances[id].IsActive;
    }
  }
}
