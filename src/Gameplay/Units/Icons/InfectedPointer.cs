/*
 * Pointer for infected groups that ignores the squad-only hooks (status, weapon, popup, highlight,
 * member count, progress, vehicle). It adds two behaviours: hiding the spikes when the target is a
 * building, and forwarding the underground state to a horde animator. Show, hide and colouring
 * come unchanged from the base pointer.
 */
namespace Gameplay.Units.Icons
{
    using GameInput;
    using DG.Tweening;
    using Gameplay.Units;
    using Player;
    using UnityEngine;
    using Utilities;
    using Gameplay.Units.Icons.Animations;


    public class InfectedPointer : Pointer
    {
        [SerializeField]
        private SpriteRenderer spikes;
        [SerializeField] 
        private HordePointerAnimator _hordePointerAnimator;

        public bool Swarm;

        public override void UpdateStatusIcon(PlayerGroupStatusHandler playerGroupStatusHandler)
        {
        }

        public override void SetWeaponIcon(Sprite icon)
        {
        }

        public override void SetWeaponIconState(bool active)
        {
        }

        public override void ShowTooltipPopup(global::Radio.RadioMessage radioMessage)
        {
        }

        /// <summary>
        /// Neither highlight override calls the base, so IsHighlighted stays false for infected
        /// pointers.
        /// </summary>
        public override void HighlightIcon()
        {
        }

        public override void UnhighlightIcon()
        {
        }

        public override void UpdateSquadCount(int count, int countMax)
        {
        }

        public override void SetUndergroundState(bool state)
        {
            // Pointer.UpdateStateForGroup calls this with whether the group is in HideState.
            _hordePointerAnimator.SetInGroundState(state);
        }

        public override void SetTargetType(bool targetIsBuilding)
        {
            // The spikes show for unit targets and hide when the target is a building.
            spikes.gameObject.SetActive(!targetIsBuilding);
        }

        public override void ShowStatuses()
        {
        }

        public override void HideStatuses()
        {
        }

        public override void SetProgress(float progress)
        {
        }

        public override void ShowProgressBar()
        {
        }

        public override void HideProgressBar()
        {
        }

        public override void SetVehicleStatus(Vehicles.Vehicle.VehicleStates vehicleState)
        {
        }

        public override void EnableMembersIndicators()
        {
        }

        public override void DisableMembersIndicators()
        {
        }
    }
}
