/*
 * A single color swatch. Init colors its image and stores its ID and callback. A click reports
 * that ID back, and SetFrame shows or hides the selection frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameCustomization.Emblem
{
    public class EmblemColorsItem : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Button button;
        [SerializeField] private Image frame;
        
        private Action<int> _onSelect;
        private int _id;

        public void Init(int id, Color color, Action<int> onSelect)
        {
            _id = id;
            image.color = color;
            _onSelect = onSelect;
            // A listener is added on every Init call, so Init should run only once per swatch.
            button.onClick.AddListener(OnSelect);
        }

        private void OnSelect()
        {
            _onSelect.Invoke(_id);
        }

        public void SetFrame(bool value)
        {
            frame.enabled = value;
        }
    }
}
