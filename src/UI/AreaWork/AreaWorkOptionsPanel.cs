/*
 * A panel of gather buttons plus a close button, where clicking any of them closes the whole menu
 * through the owning canvas. Init must be called before the first click, because OnClose uses the
 * canvas reference stored there. SetCursor gives the shared cursor and the signal bus to every
 * gather button each time the panel is shown.
 */
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using ModestTree;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.AreaWork
{
    public class AreaWorkOptionsPanel : MonoBehaviour
    {
        [SerializeField]
        private AreaWorkGatherButton[] _areaWorkGatherButtons;
        [SerializeField] private Button _closeButton;
        private AreaWorkMenuCanvas _areaWorkMenu;
        private SignalBus _signalBus;
        [SerializeField] private CanvasGroup canvasGroup;
        public CanvasGroup CanvasGroup => canvasGroup;

        private void Awake()
        {
            _closeButton.onClick.AddListener(OnClose);
            foreach (var i in _areaWorkGatherButtons)
            {
                // Gather buttons close the menu too, alongside whatever handlers the buttons
                // register themselves.
                i.Button.onClick.AddListener(OnClose);
            }
        }

        public void Init(AreaWorkMenuCanvas areaWorkMenu, SignalBus signalBus)
        {
            _areaWorkMenu = areaWorkMenu;
            _signalBus = signalBus;
        }
        void OnClose() => _areaWorkMenu.CloseAreaWorkMenu();

        private void OnValidate()
        {
            Assert.IsNotNull(_closeButton);
            // These editor-time checks require a close button and at least one gather button to be
            // assigned.
            Assert.IsNotEmpty(_areaWorkGatherButtons, "");
        }

        public void SetCursor(AreaWorkCursor areaWorkCursor)
        {
            foreach (var i in _areaWorkGatherButtons)
            {
                i.SetCursor(areaWorkCursor, _signalBus);
            }
        }

        public void OnGatherButtonClicked()
        {

        }
    }
}
