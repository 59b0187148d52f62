/*
 * Exposes four optional worker buttons as the events OnAdd, OnRemove, OnAddMax and OnAllRemove,
 * and shows a "count/max" text that the owner keeps up to date. Build shows or hides each element
 * by whether the label's element array lists its kind. Any serialized field left unassigned is
 * skipped in every method.
 */
using System;
using ScriptableObjectScripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UITools
{
    /// <summary>
    /// The worker buttons of a workers label (add, remove, fill, empty) and its count text; only
    /// the elements the label asks for are shown.
    /// </summary>
    public class WorkplaceCountChanger : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI counter;
        [SerializeField] private Button addButton;
        [SerializeField] private Button removeButton;
        [SerializeField] private Button setMaxButton;
        [SerializeField] private Button removeAllButton;

        public event Action OnAdd;
        public event Action OnRemove;
        public event Action OnAddMax;
        public event Action OnAllRemove;

        private void Awake()
        {
            // The lambda reads the event when the button is clicked, so handlers subscribed after
            // Awake are still called.
            Listen(addButton, () => OnAdd?.Invoke());
            Listen(removeButton, () => OnRemove?.Invoke());
            Listen(setMaxButton, () => OnAddMax?.Invoke());
            Listen(removeAllButton, () => OnAllRemove?.Invoke());
        }

        public void Build(WorkersLabelElement[] elements)
        {
            Show(counter, elements, WorkersLabelElement.Count);
            Show(addButton, elements, WorkersLabelElement.Add);
            Show(removeButton, elements, WorkersLabelElement.Remove);
            Show(setMaxButton, elements, WorkersLabelElement.SetMax);
            Show(removeAllButton, elements, WorkersLabelElement.RemoveAll);
        }

        public void UpdateWorkersCounter(int workersCount, int maxWorkers)
        {
            if (counter != null)
            {
                // For example, 3 workers of 5 shows "3/5".
                counter.text = $"{workersCount}/{maxWorkers}";
            }
        }

        private static void Listen(Button button, Action action)
        {
            if (button != null)
            {
                button.onClick.AddListener(() => action());
            }
        }

        private static void Show(Component element, WorkersLabelElement[] elements, WorkersLabelElement kind)
        {
            if (element != null)
            {
                // A null array, or one lacking the kind, hides the element. For example, {Count,
                // Add} shows the counter and add button and hides the other three buttons.
                element.gameObject.SetActive(elements != null && Array.IndexOf(elements, kind) >= 0);
            }
        }
    }
}
