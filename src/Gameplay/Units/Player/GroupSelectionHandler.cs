/*
 * Tracks whether a group is selected and shows or clears the selection cues: icon highlight, input
 * tip, radio line and a pending path. Select does nothing while the group is in either inactive
 * state. Unselect always runs and raises OnUnselected after the cleanup.
 */
using Controllers;
using JetBrains.Annotations;
using ScriptableObjectScripts.InputTips;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player
{
    public class GroupSelectionHandler : MonoBehaviour
    {
        [SerializeField] private Group _group;
        [Inject] private InputTipsController _inputTipsController;

        public event System.Action<Group> OnSelected;
        public event System.Action<Group> OnUnselected;

        public bool Selected => _selected;
        
        private bool _selected;

        /// <summary>
        /// Stops the camera from following the group. The input tip depends on whether the group
        /// walks or drives, and the radio line can be muted with tellOnRadio false.
        /// </summary>
        public void Select(bool tellOnRadio = true)
        {
            if (_group.StateMachine.InState<States.InactiveState>()
                || _group.StateMachine.InState<States.ExchangeInactiveState>())
            {
                return;
            }

            _selected = true;
            _group.Pointer.HighlightIcon();
            _group.UnfollowCamera();

            var inputTipId = _group.VehicleHandler.IsWalkingGroup
                ? InputTipDataId.SquadManagementTip
                : InputTipDataId.SquadInVehicleTip;

            _inputTipsController.ShowInputTip(inputTipId);

            if (tellOnRadio)
            {
                _group.Radio.SayChosen();
            }

            OnSelected?.Invoke(_group);
        }

        public void Unselect()
        {
            _selected = false;
            _group.Pointer.UnhighlightIcon();
            // Hides both tips because the group may have switched between walking and driving
            // since it was selected.
            _inputTipsController.HideInputTip(InputTipDataId.SquadManagementTip);
            _inputTipsController.HideInputTip(InputTipDataId.SquadInVehicleTip);
            _group.PathDrawer.DespawnNextPath();
            OnUnselected?.Invoke(_group);
        }
    }
}
