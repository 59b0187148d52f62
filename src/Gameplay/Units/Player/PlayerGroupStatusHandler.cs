/*
 * Works out each frame what a player-controlled group is doing and publishes a change only when
 * the status differs from the last one. GetPlayerGroupStatus checks in a fixed order: character
 * movement, vehicle movement, scavenging, combat and then having no orders. It falls back to None.
 * SetStatus keeps the previous status, refreshes the group pointer's status icon and raises both
 * change events. IsReadyForExchange is a flag set from outside and isn't part of this calculation.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Units.Player
{
    public class PlayerGroupStatusHandler : MonoBehaviour
    {
        [SerializeField] private Group _group;

        private PlayerGroupStatus _status;
        private PlayerGroupStatus _previousStatus;

        public event System.Action OnStatusChange;
        public event System.Action<Group> OnGroupStatusChange;

        public PlayerGroupStatus Status
        {
            get => _status;
            private set => SetStatus(value);
        }

        public bool IsReadyForExchange { get; private set; }
        public PlayerGroupStatus PreviousStatus => _previousStatus;

        /// <summary>
        /// Empty groups and groups that aren't the player's keep their last status, because no new
        /// status is assigned for them.
        /// </summary>
        private void Update()
        {
            if (_group.IsEmpty())
            {
                return;
            }

            if (_group.Fraction != Fraction.Player)
            {
                return;
            }

            Status = GetPlayerGroupStatus();
        }

        /// <summary>
        /// Earlier checks win. A group that is moving while also fighting reports Move, and a group
        /// whose orders aren't finished and that matches nothing else reports None.
        /// </summary>
        public PlayerGroupStatus GetPlayerGroupStatus()
        {
            if (_group.Fraction != Fraction.Player)
            {
                return PlayerGroupStatus.None;
            }

            if (_group.Movement.IsAnyCharacterMoving())
            {
                return PlayerGroupStatus.Move;
            }

            if (_group.VehicleHandler != null)
            {
                if (_group.VehicleHandler.HaveVehicle())
                {
                    if (_group.VehicleHandler.Vehicle.Movement.IsMoving())
                    {
                        return PlayerGroupStatus.Move;
                    }
                }
            }

            if (_group.IsScavenging)
            {
                return PlayerGroupStatus.Scavenging;
            }

            if (IsInCombat())
            {
                return PlayerGroupStatus.Attack;
            }

            if (_group.OrdersHandlers.HasNoOrder())
            {
                return PlayerGroupStatus.Idle;
            }

            return PlayerGroupStatus.None;
        }

        /// <summary>
        /// The pointer icon is updated before the events fire, so listeners see the new Status and
        /// PreviousStatus.
        /// </summary>
        private void SetStatus(PlayerGroupStatus playerGroupStatus)
        {
            if (playerGroupStatus == _status)
            {
                return;
            }

            _previousStatus = _status;
            _status = playerGroupStatus;
            _group.Pointer.UpdateStatusIcon(_group.PlayerGroupStatusHandler);
            OnStatusChange?.Invoke();
            OnGroupStatusChange?.Invoke(_group);
        }

        [Pure]
        private bool IsInCombat()
        {
            for (int i = _group.Characters.Count - 1; i >= 0; i--)
            {
                if (_group.Characters[i].FightModule.AttackDynamicStatus)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetReadyForExchangeState(bool state)
        {
            IsReadyForExchange = state;
        }
    }
}
