/*
 * Holds a combat tension flag. Any report of one or more attacking squads raises
 * OnTensionUpdated(true) and restarts a 15-second countdown in gameplay time. When the countdown
 * drops below zero, OnTensionUpdated(false) is raised once. Pause and Unpause freeze and resume
 * the countdown.
 */
using System;
using Controllers.Time;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class FightTensionTimer : MonoBehaviour, IDisposable
    {
        public event Action<bool> OnTensionUpdated;
        private FightCounter _fightCounter;
        private const float FightAdditionalTime = 15f; // seconds

        private float _timer;
        private bool _isPaused;

        [Inject]
        public void Construct(FightCounter fightCounter)
        {
            _fightCounter = fightCounter;
            _fightCounter.OnFightCountChanged += HandleFightCountChanged;
        }

        public void Dispose() => _fightCounter.OnFightCountChanged -= HandleFightCountChanged;

        private void HandleFightCountChanged(int count)
        {
            // A count of zero does not end tension early; only the timer running out does.
            if (count > 0)
            {
                HandleFightStart();
                OnTensionUpdated?.Invoke(true);
            }
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void Unpause()
        {
            _isPaused = false;
        }

        private void HandleFightStart()
        {
            _timer = FightAdditionalTime;
        }

        private void Update()
        {
            // The check for a non-negative timer stops the countdown once it goes negative, so
            // false is raised only once per fight. Because _timer starts at 0, the first unpaused
            // frame with a positive delta raises false once, before any fight.
            if (!_isPaused && _timer >= 0)
            {
                _timer -= TimeController.GameplayDeltaTime;
                if (_timer < 0)
                    OnTensionUpdated?.Invoke(false);
            }
        }
    }
}
