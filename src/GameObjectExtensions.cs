/*
 * Extension that wires an end-edit callback to whichever input field a GameObject carries.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GameObjectExtensions
{
    public static void InitInputField(this GameObject gameObject, UnityEngine.Events.UnityAction<string> actionOnEndEdit)
    {
        var tmpInput = gameObject.GetComponent<TMP_InputField>();
        // TMP_InputField is checked first, so when both kinds are present only the TMP field gets
        // the listener.
        if (tmpInput)
        {
            tmpInput.onEndEdit.AddListener(actionOnEndEdit);
            return;
        }
        var inputField = gameObject.GetComponent<InputField>();
        if (inputField)
        {
            inputField.onEndEdit.AddListener(actionOnEndEdit);
            return;
        }
        // Neither kind found: no listener is added and only an error is logged.
        Debug.LogError("Missing component - InputField!", gameObject);
    }
}
