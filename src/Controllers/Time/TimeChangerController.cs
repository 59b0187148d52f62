/*
 * Sets the game speed multiplier and spreads it to animators, TimeController.SpeedMultiplier, a
 * global shader float and OnTimeSpeedChange listeners. Pause caches the current speed before going
 * to 0 so that RevertToLastTimeSpeed can restore it. PauseAfterSec does the same after a delay,
 * from a coroutine. GetLastTimeSpeed maps the cached value back to a speed step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using JetBrains.Annotations;
using ZenjectExtensions.Installers;
using UnityEngine;

namespace Controllers.Time
{
    public class TimeChangerController
    {
        private const string PausingPath = "UI/UI_SpeedPause";
        private const string UnpausingPath = "UI/UI_SpeedUp";

        /// <summary>
        /// SetSpeedMultiplier(TimeSpeedType) throws for a type missing from this table.
        /// </summary>
        public static readonly Dictionary<TimeSpeedType, float> SpeedDictionary = new()
        {
            { TimeSpeedType.Pause, 0f },
            { TimeSpeedType.Normal, 1f },
            { TimeSpeedType.Medium, 3f },
            { TimeSpeedType.Fast, 7f }
        };

        private static readonly int SpeedMultiplierShaderPropertyId = Shader.PropertyToID("_SpeedMultiplier");

        [CanBeNull] public Action OnTimeSpeedChange;

        private readonly AnimationTimeScaleController _animationTimeScaleController;

        private float _lastTimeSpeed;
        private CoroutineRunner _coroutineRunner;

        public TimeChangerController(AnimationTimeScaleController animationTimeScaleController,
            CoroutineRunner coroutineRunner)
        {
            _animationTimeScaleController = animationTimeScaleController;
            _coroutineRunner = coroutineRunner;
        }

        public void SetSpeedMultiplier(TimeSpeedType timeSpeedType)
        {
            SetSpeedMultiplier(SpeedDictionary[timeSpeedType]);
        }

        public void SetSpeedMultiplier(float speed, bool shouldSetupAnimation = true, bool shouldPlaySound = true)
        {
            if (shouldPlaySound)
            {
                // The sound check runs before SpeedMultiplier is overwritten, because it compares
                // the old speed with the new one.
                PlayPausingSound(speed);
            }

            if (shouldSetupAnimation)
            {
                _animationTimeScaleController.SetSpeedToAnimators(speed);
            }

            // This is the value TimeController.Update multiplies frame time by, so it takes effect
            // from the next Update.
            TimeController.SpeedMultiplier = speed;
            Shader.SetGlobalFloat(SpeedMultiplierShaderPropertyId, speed);

            OnTimeSpeedChange?.Invoke();
        }

        public void Pause()
        {
            // Pausing twice in a row caches 0 the second time, so a later revert stays paused.
            CacheLastTimeSpeed();
            SetSpeedMultiplier(TimeSpeedType.Pause);
        }

        public void CacheLastTimeSpeed()
        {
            _lastTimeSpeed = TimeController.SpeedMultiplier;
        }

        public void PauseAfterSec(float time)
        {
            _coroutineRunner.StartCoroutine(GamePausing(time));
        }

        private IEnumerator GamePausing(float time)
        {
            // WaitForSeconds counts scaled Unity time, not the gameplay multiplier.
            yield return new WaitForSeconds(time);
            Pause();
        }

        public void RevertToLastTimeSpeed()
        {
            SetSpeedMultiplier(_lastTimeSpeed);
        }

        /// <summary>
        /// Example: 0.05 gives Pause, 1 and 2 give Normal, 3 and 5 give Medium, 7 and 10 give Fast.
        /// </summary>
        public TimeSpeedType GetLastTimeSpeed()
        {
            if (_lastTimeSpeed < 0.1f)
            {
                return TimeSpeedType.Pause;
            }

            if (_lastTimeSpeed <= SpeedDictionary[TimeSpeedType.Normal])
            {
                return TimeSpeedType.Normal;
            }

            if (_lastTimeSpeed > SpeedDictionary[TimeSpeedType.Normal] &&
                _lastTimeSpeed < SpeedDictionary[TimeSpeedType.Medium])
            {
                return TimeSpeedType.Normal;
            }

            if (_lastTimeSpeed >= SpeedDictionary[TimeSpeedType.Medium] &&
                _lastTimeSpeed < SpeedDictionary[TimeSpeedType.Fast])
            {
                return TimeSpeedType.Medium;
            }

            if (_lastTimeSpeed >= SpeedDictionary[TimeSpeedType.Fast])
            {
                return TimeSpeedType.Fast;
            }

            // Reached only for NaN, since every comparison above is false for it.
            return TimeSpeedType.Normal;
        }

        private void PlayPausingSound(float speed)
        {
            if (!GameInitializer.IsGameStarted)
            {
                return;
            }

            // 0.1 separates paused from running. A sound plays only on a crossing, from running to
            // paused or back, and only when FmodHelper.UnityAudioDisabled is true.
            if (TimeController.SpeedMultiplier < 0.1f && speed > 0.1f && FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(FmodHelper.GetEventPath(UnpausingPath));
            }

            if (TimeController.SpeedMultiplier > 0.1f && speed < 0.1f && FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(FmodHelper.GetEventPath(PausingPath));
            }
        }
    }
}
