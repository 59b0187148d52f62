/*
 * While a TMP input field is being edited, hands keyboard input to EmptyKeyboardController and
 * pauses the active game camera, so typing does not drive the game. Ending the edit restores the
 * previous keyboard controller and unpauses the camera. Construct hooks both listeners and
 * OnDestroy removes them.
 */
using UnityEngine;
using TMPro;
using Cameras;
using GameInput;
using Zenject;

namespace UI
{
    public class InputFieldHandler : MonoBehaviour
    {
        [SerializeField] private TMP_InputField inputField;
        
        private KeyboardControllersManager _keyboardControllersManager;
        
        public void Construct(KeyboardControllersManager keyboardControllersManager)
        {
            _keyboardControllersManager = keyboardControllersManager;
            // UnityEvent keeps duplicate listeners, so calling Construct twice makes each edit
            // switch controllers twice.
            inputField.onSelect.AddListener(HandleSelect);
            inputField.onEndEdit.AddListener(HandleEndEdit);
        }

        private void OnDestroy()
        {
            inputField.onSelect.RemoveListener(HandleSelect);
            inputField.onEndEdit.RemoveListener(HandleEndEdit);
        }

        private void HandleSelect(string arg0)
        {
            _keyboardControllersManager.SetKeyboardController<EmptyKeyboardController>();
            GameCamera.Active.PauseGameCamera();
        }

        /// <summary>
        /// Public, so other code can end the edit state directly. Each call restores one previous
        /// controller and unpauses the camera.
        /// </summary>
        public void HandleEndEdit(string arg0)
        {
            _keyboardControllersManager.SetPreviousKeyboardController();
            GameCamera.Active.UnpauseGameCamera();
        }

        /// <summary>
        /// Unity's editor Reset callback fills a missing reference from a TMP_InputField on the
        /// same GameObject, adding one if none exists.
        /// </summary>
        private void Reset()
        {
            if (inputField == null)
            {
                var input = gameObject.GetComponent<TMP_InputField>();
                inputField = input == null ? gameObject.AddComponent<TMP_InputField>() : input;
            }
        }
    }
}
