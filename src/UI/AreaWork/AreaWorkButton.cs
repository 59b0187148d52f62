/*
 * Exposes the Button that this BuildingButton subclass requires. The reference is re-cached from
 * the same GameObject whenever the editor validates the component, so the serialized field stays
 * assigned.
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
    public class AreaWorkButton : BuildingButton
    {
        [SerializeField] private Button _button;
        public Button Button => _button;

        private void OnValidate()
        {
            _button = GetComponent<Button>();
        }
    }
}
