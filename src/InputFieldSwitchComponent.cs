/*
 * An input field that stays disabled until its switch button is pressed. When editing ends, the
 * field is disabled again and the final text is reported through OnEndEdit. An empty entry is
 * replaced by the last text set through SetInputFieldText.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InputFieldSwitchComponent : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField tmpInputField;
    [SerializeField]
    private Button switchButton;

    public string Text => tmpInputField.text;
    private string _lastText;

    public event Action<string> OnEndEdit;
    private void Awake()
    {
        // Disabled at start, so the field cannot be edited before the switch button enables and
        // selects it.
        DisableInputField();
        switchButton.onClick.AddListener(StartEditingInputField);
        tmpInputField.onEndEdit.AddListener(EndEditInputField);
    }
    private void StartEditingInputField()
    {
        tmpInputField.enabled = true;
        tmpInputField.Select();
    }
    private void EndEditInputField(string value)
    {
        // _lastText changes only through SetInputFieldText, not through user edits. Example: set
        // "A", the user types "B" (reported as "B"), then clears the field; "A" is restored and
        // reported.
        if (string.IsNullOrEmpty(value))
        {
            value = _lastText;
            SetInputFieldText(value);
        }

        DisableInputField();
        OnEndEdit?.Invoke(value);
    }
    private void DisableInputField()
    {
        tmpInputField.enabled = false;
    }
    public void SetInputFieldText(string value)
    {
        tmpInputField.text = value;
        _lastText = value;
    }

    public void SetButtonState(bool state)
    {
        switchButton.gameObject.SetActive(state);
    }
}
