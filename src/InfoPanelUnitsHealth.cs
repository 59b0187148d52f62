/*
 * Keeps a pool of health icons under one container and maps a unit group's characters onto it by
 * index. The pool is filled to poolInitSize in Awake. It only grows, and only when SetGroup
 * receives more characters than it holds. Unused entries are hidden rather than destroyed, and
 * disabling the component hides every entry.
 */
using System.Collections.Generic;
using Gameplay.Units.Interfaces;
using UnityEngine;

public class InfoPanelUnitsHealth : MonoBehaviour
{
    [SerializeField] private int poolInitSize = 20;
    [SerializeField] private InfoPanelUnitHealth unitHealthPrefab;
    [SerializeField] private Transform container;

    private readonly List<InfoPanelUnitHealth> _unitsHealthPool = new List<InfoPanelUnitHealth>();

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        AddToPool(poolInitSize);
    }

    private void AddToPool(int size)
    {
        for (var i = 0; i < size; i++)
        {
            var newUnitHealth = Instantiate(unitHealthPrefab, container);
            newUnitHealth.SetActiveState(false);

            _unitsHealthPool.Add(newUnitHealth);
        }
    }

    public void SetGroup(IGroup group)
    {
        if (group.ICharacters.Count > _unitsHealthPool.Count)
        {
            // Adds only the shortfall: 20 pooled entries and 23 characters add exactly 3.
            AddToPool(group.ICharacters.Count - _unitsHealthPool.Count);
        }

        for (var i = 0; i < group.ICharacters.Count; i++)
        {
            // Pooled icons beyond the group's count are hidden below.
            _unitsHealthPool[i].Set(group.ICharacters[i].Health, group.Draft.Icons.iconSprite);
            // Every entry gets the group draft's single icon sprite.
            _unitsHealthPool[i].SetActiveState(true);
        }

        for (var i = group.ICharacters.Count; i < _unitsHealthPool.Count; i++)
        {
            _unitsHealthPool[i].SetActiveState(false);
        }
    }

    private void OnDisable()
    {
        for (var i = 0; i < _unitsHealthPool.Count; i++)
        {
            _unitsHealthPool[i].SetActiveState(false);
        }
    }
}
