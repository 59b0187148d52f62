/*
 * Creates a UI button, either from a prefab or as a minimal 200×50 Button with an Image and a
 * black TextMeshProUGUI label. The button is parented under the given transform, or under the
 * first Canvas found when the parent is null. Its local position is reset to zero. The optional
 * click action is wrapped as a listener. A non-empty label is written to the first TextMeshProUGUI
 * in the button's children, so a prefab given with a label must contain one.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MapEssentials.Utils
{
    public static class ButtonSpawner
    {
        public static GameObject SpawnUIButton(Transform parent, Action actionOnClick, GameObject buttonPrefab = null,
            string buttonLabel = null)
        {
            GameObject button;
            if (buttonPrefab)
            {
                button = UnityEngine.Object.Instantiate(buttonPrefab);
            }
            else
            {
                button = new GameObject("Button", typeof(Button), typeof(Image));
                button.GetComponent<Button>().image = button.GetComponent<Image>();
                button.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 50);

                var text = new GameObject("Button_Label").AddComponent<TextMeshProUGUI>();
                text.color = Color.black;
                text.transform.SetParent(button.transform);
            }

            if (parent == null)
            {
                parent = UnityEngine.Object.FindObjectOfType<Canvas>().transform;
            }

            // Passing false keeps the button's local layout values rather than its world placement
            // under the new parent.
            button.transform.SetParent(parent, false);
            button.transform.localPosition = Vector3.zero;

            if (actionOnClick != null)
            {
                button.GetComponent<Button>().onClick.AddListener(delegate { actionOnClick(); });
            }

            if (!string.IsNullOrEmpty(buttonLabel))
            {
                button.GetComponentInChildren<TextMeshProUGUI>().text = buttonLabel;
            }

            return button;
        }
    }
}
