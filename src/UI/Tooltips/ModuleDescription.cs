/*
 * Holds a module label and a counter text, both set directly as strings by callers.
 */
using TMPro;
using UnityEngine;

namespace UI.Tooltips
{
    public class ModuleDescription : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI moduleLabel;
        [SerializeField] TextMeshProUGUI moduleCounterText;

        public void SetLabel(string newLabel) => moduleLabel.text = newLabel;
        public void SetCounterText(string newCounterText) => moduleCounterText.text = newCounterText;
        
    }
}
