/*
 * Tracks scavenging of a space measured in units, holding a list of crates to reveal as progress
 * grows. Each Execute adds scaled gameplay time, and every full unit of time clears one unit of
 * space. UpdateProgress then reports progress and reveals crates at thresholds spaced 1/count
 * apart with random jitter. At full progress, all remaining crates are revealed at once, and
 * OnFinish fires once both space and crates are exhausted.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using UnityEngine;

namespace Gameplay.Scavenge
{
    public class ScavengeWork
    {
        public readonly List<ResourceCrate> ResourcesToFind;

        private float _spaceToScavenge;
        private float _spaceLeftToScavenge;
        private float _timeScavenged;

        private readonly float _oneDiscoverTime;
        private float _discoverTime;

        public float SpaceToScavenge => _spaceToScavenge;

        public float SpaceLeftToScavenge => _spaceLeftToScavenge;

        /// <summary>
        /// Requires both no space left and no crates still to reveal.
        /// </summary>
        public bool IsDone => _spaceLeftToScavenge <= 0f &&
                              (ResourcesToFind == null || ResourcesToFind.Count == 0);

        public event Action OnFinish;
        public event Action<float> OnProgressChange;
        public event Action<ResourceCrate> OnResourceCrateFound;

        /// <summary>
        /// The first UpdateProgress runs while the list is still null and the left space is 0, so
        /// it reveals nothing. _discoverTime is then assigned, overwriting what that call set. An
        /// empty list makes _oneDiscoverTime positive infinity, so no crate is revealed one by one.
        /// </summary>
        public ScavengeWork(float spaceToScavenge, List<ResourceCrate> resourcesToFind)
        {
            SetSpaceToScavenge(spaceToScavenge);
            ResourcesToFind = resourcesToFind;
            _oneDiscoverTime = 1f / resourcesToFind.Count;
            _discoverTime = _oneDiscoverTime;
            SetLeftSpaceToScavenge(spaceToScavenge);
        }

        public void SetSpaceToScavenge(float spaceToScavenge)
        {
            _spaceToScavenge = spaceToScavenge;
            UpdateProgress();
        }

        public void SetLeftSpaceToScavenge(float spaceToScavenge)
        {
            _spaceLeftToScavenge = spaceToScavenge;
            UpdateProgress();
        }

        /// <summary>
        /// Time accumulates only until it reaches 1. The counter then resets to 0, dropping any
        /// excess, and exactly one unit of space is removed.
        /// </summary>
        public void Execute(Character character)
        {
            if (IsDone)
            {
                return;
            }

            _timeScavenged += TimeController.GameplayDeltaTime * character.CharacterExperience.GetCurrentScavengingSpeedModifier();
            if (_timeScavenged < 1f)
            {
                return;
            }

            _spaceLeftToScavenge = Mathf.Clamp(_spaceLeftToScavenge - 1f, 0, _spaceToScavenge);
            _timeScavenged = 0f;
            UpdateProgress();
        }

        /// <summary>
        /// Setting the left space to 0 drives progress to 1, which reveals all remaining crates and
        /// raises OnFinish.
        /// </summary>
        public void EndImminently()
        {
            SetLeftSpaceToScavenge(0f);
        }

        private void UpdateProgress()
        {
            float progress = GetProgress();
            OnProgressChange?.Invoke(progress);
            
            // With 4 crates the step is 0.25. Reaching 0.25 reveals the front crate, and the next
            // threshold becomes progress + 0.25 ± 0.075, clamped to [0, 1].
            if (progress >= _discoverTime)
            {
                if (progress >= 1f)
                {
                    DiscoverAllResources();
                }
                else
                {
                    DiscoveredResourceCrate();
                }

                float deviation = UnityEngine.Random.Range(-_oneDiscoverTime * 0.3f, _oneDiscoverTime * 0.3f);
                _discoverTime = Mathf.Clamp01(progress + _oneDiscoverTime + deviation);
            }
            
            if (IsDone)
            {
                OnFinish?.Invoke();
            }
        }

        private void DiscoveredResourceCrate()
        {
            if (ResourcesToFind == null || ResourcesToFind.Count == 0)
            {
                return;
            }
            var resource = ResourcesToFind[0];
            ResourcesToFind.RemoveAt(0);
            OnResourceCrateFound?.Invoke(resource);
        }

        private void DiscoverAllResources()
        {
            if (ResourcesToFind == null || ResourcesToFind.Count == 0)
            {
                return;
            }

            // Reported from last to first, after which the list is emptied.
            for (int i = ResourcesToFind.Count - 1; i >= 0; i--)
            {
                OnResourceCrateFound?.Invoke(ResourcesToFind[i]);
            }
            ClearResourcesToFind();
        }

        public void ClearResourcesToFind()
        {
            ResourcesToFind.Clear();
        }

        /// <summary>
        /// A progress of 0 means nothing has been scavenged and 1 means nothing is left; the result
        /// depends on SpaceToScavenge being non-zero.
        /// </summary>
        public float GetProgress()
        {
            return 1f - _spaceLeftToScavenge / _spaceToScavenge;
        }
    }
}
