/*
 * A toolbar entry that shows a message and, when its button is clicked, moves the active game
 * camera to the current position of the Transform passed to MyInit. Until MyInit is called, a
 * click does nothing.
 */
using Cameras;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CustomCanvas.Radio
{
    public class RadiotoolBarItem : MonoBehaviour
    {
        [SerializeField]
        public Button button;
        [SerializeField]
        public TextMeshProUGUI message;
        private Transform _transform;
        private int priority;
       
        void Awake()
        {
            button.onClick.AddListener(OnButtonClick);
        }

        void OnButtonClick()
        {
            if (_transform != null)
            {
                Vector3 transfotmPosition = _transform.position;
                GameCamera.Active.MoveTo(transfotmPosition, false);
            }
        }

        public int Priority => priority;
        
        /// <summary>
        /// Priority is only stored here and read back through Priority.
        /// </summary>
        public void MyInit(string _message, int _priority, Transform transform)
        {
            priority = _priority;
           
            message.text = _message;
            _transform = transform;
        }
    }
}
