/*
 * Exposes a setter for a window's TextMeshPro label to code in the same assembly.
 */
using TMPro;
using UnityEngine;

namespace UI
{
    public class WindowWithTextMeshLabel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI textLabel;
        internal void SetText(string text)
        {
            textLabel.text = text;
        }
    }
}
