/*
 * Drives a group's scavenging on each Execute call. It checks whether the group's current
 * enterable can be scavenged, has every character work on the scavengable it occupies, and mirrors
 * progress on the group pointer. IsScavenging carries over between calls, so the completion
 * reaction fires only on the first call after the target turns scavenged.
 */
using Gameplay.Core;
using Gameplay.Units;
using Gameplay.Units.Characters;

namespace Gameplay.Scavenge
{
    public class ScavengeHandler
    {
        private readonly Group _group;
        public bool IsScavenging { get; private set; }

        public ScavengeHandler(Group group)
        {
            _group = group;
        }

        /// <summary>
        /// Three outcomes: the target cannot be scavenged, so the mode stops; the target is
        /// unfinished, so characters work and progress is shown; or the target is finished, so
        /// OnScavenged runs if the previous call was still scavenging.
        /// </summary>
        public void Execute()
        {
            if (!(_group.Enterable is IScavengable scavengable) || !scavengable.CanScavenge())
            {
                IsScavenging = false;
                DisablePointedScavengeMode();
                return;
            }
            
            if (!scavengable.IsScavenged())
            {
                IsScavenging = true;
                Scavenge();
                EnablePointerScavengeMode(scavengable.GetScavengeProgress());
                return;
            }

            if (IsScavenging)
            {
                OnScavenged();
            }
            
            IsScavenging = false;
            DisablePointedScavengeMode();
        }

        private void EnablePointerScavengeMode(float progress)
        {
            _group.Pointer.SetProgress(progress);
            _group.Pointer.ShowStatuses();
        }

        private void DisablePointedScavengeMode()
        {
            _group.Pointer.HideStatuses();

            // The progress bar stays visible while the group has a vehicle or has reached one.
            if (!_group.VehicleHandler.HaveVehicle() && !_group.VehicleHandler.ReachedVehicle())
            {
                _group.Pointer.HideProgressBar();
            }
        }

        private void Scavenge()
        {
            foreach (Character character in _group.Characters)
            {
                Scavenge(character);
            }
        }
        
        /// <summary>
        /// Each character works on the scavengable it occupies, which may differ from the group's
        /// enterable, and characters occupying none are skipped.
        /// </summary>
        private void Scavenge(Character c)
        {
            IScavengable scavengable = c.GetOccupiedScavengable();
            if (scavengable == null)
            {
                return;
            }

            if (!scavengable.IsScavenged())
            {
                scavengable.Scavenge(c);
            }
        }

        /// <summary>
        /// The group is sent to its waiting vehicle only when it is not holding ground, its own
        /// container has no room for a crate, and the vehicle trunk has room. The radio report of a
        /// cleared building happens in every case.
        /// </summary>
        private void OnScavenged()
        {
            if (!IsGroupHoldingGround() && 
                _group.VehicleHandler.HaveVehicleWaiting() && 
                !_group.ResourcesContainer.HasFreeSpaceForCrate &&
                _group.VehicleHandler.VehicleWaiting.Trunk.HasFreeSpaceForCrate)
            {
                _group.OrdersHandlers.AddOrderMoveToVehicle(_group.VehicleHandler.VehicleWaiting);
            }
            _group.Radio.SayBuildingCleared();
        }

        private bool IsGroupHoldingGround()
        {
            // The HoldYourGround stance counts only while stances are in use.
            return _group.StancesHandler.UseStances && _group.StancesHandler.IsActive(GroupStanceId.HoldYourGround);
        }
    }
}
