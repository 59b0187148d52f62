/*
 * Tracks a character's experience level against the draft's level table and provides the level's
 * icon and modifiers. Level and points live on the shared CharacterInfo, so this class holds only
 * the table. Kill experience builds up until the next level's threshold, then the points reset to
 * zero and OnLeveledUp fires. Lookups use the last table entry whose level does not exceed the
 * current level. When no entry qualifies, they fall back to null, 1 or empty modifiers.
 */
using System;
using Controllers.CharacterLogic;
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Units.Characters
{
    public class CharacterExperience
    {
        public event Action OnLeveledUp;

        private readonly CharacterInfo _characterInfo;

        private CharacterDraft.ExperienceLevel[] _experienceLevels;
        /// <summary>
        /// Returned when no level entry applies. Its multipliers keep the default value of 0.
        /// </summary>
        private static readonly CharacterDraft.CharacterModifiers EmptyCharacterModifer =
            new CharacterDraft.CharacterModifiers();

        public CharacterExperience(CharacterInfo characterInfo, CharacterDraft.ExperienceLevel[] experienceLevels)
        {
            _characterInfo = characterInfo;
            SetData(experienceLevels);
        }

        public void SetData(CharacterDraft.ExperienceLevel[] experienceLevels)
        {
            _experienceLevels = experienceLevels;
        }

        [CanBeNull]
        public Sprite GetCurrentExperienceMarker()
        {
            var levelIndex = GetClosestLevelIndex(_characterInfo.ExperienceLevel);

            if (levelIndex >= 0)
                return _experienceLevels[levelIndex].experienceIcon;

            return null;
        }

        public float GetCurrentScavengingSpeedModifier()
        {
            var levelIndex = GetClosestLevelIndex(_characterInfo.ExperienceLevel);

            if (levelIndex >= 0)
                return _experienceLevels[levelIndex].characterModifiers.scavengingSpeedMultiplier;

            return 1f;
        }

        public void AddExperienceForKill(int experienceForKill)
        {
            _characterInfo.ExperiencePoints += experienceForKill;

            var nextLevelIndex = GetLevelIndex(_characterInfo.ExperienceLevel + 1);

            // At most one level is gained per call, and only if the table has an entry whose level
            // is exactly one higher. Any points above the threshold are lost when the points
            // reset.
            if (nextLevelIndex >= 0 &&
                _characterInfo.ExperiencePoints >= _experienceLevels[nextLevelIndex].experienceThreshold)
            {
                _characterInfo.ExperiencePoints = 0;
                _characterInfo.ExperienceLevel++;
                OnLeveledUp?.Invoke();
            }
        }

        public CharacterDraft.CharacterModifiers GetCurrentCharacterModifiers()
        {
            var levelIndex = GetClosestLevelIndex(_characterInfo.ExperienceLevel);

            if (levelIndex >= 0)
                return _experienceLevels[levelIndex].characterModifiers;

            return EmptyCharacterModifer;
        }

        public string GetCurrentLevel()
        {
            return NumbersContainer.GetNumberAsString(_characterInfo.ExperienceLevel);
        }

        private int GetLevelIndex(int experienceLevel)
        {
            for (var i = 0; i < _experienceLevels.Length; i++)
            {
                if (_experienceLevels[i].level == experienceLevel)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// The result depends on array order: it is the last index whose level is at most the given
        /// level. For example, levels [1, 2, 3] at level 2 give index 1. Level 0 against that table
        /// gives -1.
        /// </summary>
        private int GetClosestLevelIndex(int experienceLevel)
        {
            var closestLevelIndex = -1;

            for (var i = 0; i < _experienceLevels.Length; i++)
            {
                if (_experienceLevels[i].level <= experienceLevel)
                    closestLevelIndex = i;
            }

            return closestLevelIndex;
        }
    }
}
