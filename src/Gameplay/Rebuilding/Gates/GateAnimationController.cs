/*
 * Opens and closes the gate's two doors with DOTween, either sliding them 4 local units apart on X
 * or swinging them to ±90° on Y. A trigger counter tracks how many vehicles, workers or soldiers
 * are inside. The first arrival opens the doors, and when the count falls to zero or below they
 * close. Nothing animates until Enable is called, which Gate does when construction finishes.
 * Enable then opens the doors at once if units are already waiting.
 */
using System;
using Core;
using DG.Tweening;
using Gameplay.Units.Characters;
using Gameplay.Vehicles;
using UnityEngine;

namespace Gameplay.Rebuilding.Gates
{
    public class GateAnimationController : ExtendedMonoBehavior
    {
        [SerializeField] private Transform leftDoor;
        [SerializeField] private Transform rightDoor;
        [SerializeField] private bool openToSide;
        [SerializeField] private float openGateDuration = 0.2f;

        private Sequence _sequence;
        private bool _open;
        /// <summary>
        /// Entries are counted even while the controller is disabled, so Enable can react to units
        /// already standing in the trigger.
        /// </summary>
        private int _observers;
        private bool _enable;
        private float _startLeftX;
        private float _startRightX;

        public event Action OnOpenAnimationStarted;
        public event Action OnCloseAnimationStarted;

        /// <summary>
        /// The closed X positions are stored so that sliding open and closed is relative to the
        /// placed pose.
        /// </summary>
        private void Awake()
        {
            _startLeftX = leftDoor.transform.localPosition.x;
            _startRightX = rightDoor.transform.localPosition.x;
        }

        public void OpenDoor()
        {
            if (!_enable)
                return;

            if (_open)
                return;

            _open = true;
            PlayOpenSequence();
        }

        private void PlayOpenSequence()
        {
            // Any running tween is killed first, so a reversal starts from the doors' current pose
            // instead of snapping.
            _sequence?.Pause();
            _sequence?.Kill();
            _sequence = DOTween.Sequence(gameObject);

            if (openToSide)
            {
                _sequence.Append(leftDoor.DOLocalMoveX(_startLeftX - 4, openGateDuration))
                    .Join(rightDoor.DOLocalMoveX(_startRightX + 4, openGateDuration));
            }
            else
            {
                _sequence.Append(leftDoor.DOLocalRotate(new Vector3(0, 90, 0), openGateDuration))
                    .Join(rightDoor.DOLocalRotate(new Vector3(0, -90, 0), openGateDuration));
            }
            OnOpenAnimationStarted?.Invoke();
        }

        public void CloseDoor()
        {
            if (!_enable)
                return;

            if (!_open)
                return;

            _open = false;
            PlayCloseSequence();
        }

        private void PlayCloseSequence()
        {
            _sequence?.Pause();
            _sequence?.Kill();
            _sequence = DOTween.Sequence(gameObject);

            if (openToSide)
            {
                _sequence.Append(leftDoor.DOLocalMoveX(_startLeftX, openGateDuration))
                    .Join(rightDoor.DOLocalMoveX(_startRightX, openGateDuration));
            }
            else
            {
                _sequence.Append(leftDoor.DOLocalRotate(new Vector3(0, 0, 0), openGateDuration))
                    .Join(rightDoor.DOLocalRotate(new Vector3(0, 0, 0), openGateDuration));
            }
            OnCloseAnimationStarted?.Invoke();
        }

        public void Enable()
        {
            _enable = true;

            if (_observers > 0)
                OpenDoor();
        }

        public override void OnDynamicTriggerEnter(Collider other)
        {
            // Vehicles always count; other colliders count only if they carry a Character that is
            // a worker or a soldier. CloseDoor applies the same filter, so counts stay balanced.
            if (!other.TryGetComponent(out Vehicle _))
            {
                if (!other.TryGetComponent(out Character character) || !character.IsWorker && !character.IsSoldier)
                    return;
            }

            _observers++;
            OpenDoor();
        }

        public override void OnDynamicTriggerExit(Collider other)
        {
            if (!other.TryGetComponent(out Vehicle _))
            {
                if (!other.TryGetComponent(out Character character) || !character.IsWorker && !character.IsSoldier)
                    return;
            }

            _observers--;

            if (_observers <= 0)
                CloseDoor();
        }
    }
}
