/*
 * Re-raises a Toggle's value changes as an event that carries the toggle itself and its new value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToggleValueChangeCallback : MonoBehaviour
{
    private Toggle _toggle;
    public event Action<Toggle, bool> ValueChanged;

    public bool IsOn => _toggle.isOn;

    public Toggle Toggle => _toggle;
    
    private void Awake()
    {
        // Needs a Toggle on the same GameObject; it is looked up once in Awake.
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggleValueChanged);
    }

    private void OnToggleValueChanged(bool change)
    {
        ValueChanged?.Invoke(_toggle, change);
    }
}
