/*
 * Lets a UI button choose an area work type and switch to the area work cursor with that type.
 * Awake hooks the click and shows the serialized type's icon. SetCursor must then supply the
 * shared cursor and signal bus. After that, each click clears the current selection, writes this
 * button's type into the cursor and activates the cursor.
 */
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using GameInput;
using UnityEngine;
using Zenject;
using UI.Buttons;
using UnityEngine.UI;
using UI.Tooltips;

namespace UI.AreaWork
{
    [RequireComponent(typeof(Button))]
    public class AreaWorkGatherButton : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private Button _button;
        public Button Button => _button;
        [SerializeField] private AreaWorkType _areaWorkType;
        [SerializeField] private IconHighlighter iconHighlighter;

        private AreaWorkCursor _areaWorkCursor;
        private SignalBus _signalBus;

        private void Awake()
        {
            _button.onClick.AddListener(OnClicked);
            SetType(_areaWorkType);
            iconHighlighter.Init();
        }

        private void SetType(AreaWorkType areaWorkType)
        {
            _areaWorkType = areaWorkType;
            _iconImage.sprite = _areaWorkType.Icon;
        }

        private void OnClicked()
        {
            // Clicks before SetCursor has run are ignored without error.
            if (_areaWorkCursor != null)
            {
                _signalBus.Fire<Gameplay.Units.Player.ClearAllSelectedObjectsSignal>();
                _areaWorkCursor.AreaWorkType = _areaWorkType;
                CursorsManager.SelectCursor(_areaWorkCursor, true);
            }
        }

        public void SetCursor(AreaWorkCursor areaWorkCursor, SignalBus signalBus)
        {
            _areaWorkCursor = areaWorkCursor;
            _signalBus = signalBus;
        }

        private void OnValidate()
        {
            _button = GetComponent<Button>();
        }
    }
}
