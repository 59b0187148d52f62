/*
 * Base for every achievement trigger. The constructor asks the manager whether the id is already
 * completed and, if it is not, keeps the manager and loads saved progress. Subclasses then
 * subscribe to game events and call Complete when their goal is met. Complete saves progress,
 * releases subscriptions through OnDispose, marks the trigger done and raises Completed once.
 */
using System;
using Gameplay;
using Gameplay.Units;
using UnityEngine;

namespace Achievements
{
    public abstract class BaseAchievementTrigger : IDisposable
    {
        public event Action<BaseAchievementTrigger> Completed;

        public string Id { get; protected set; }

        public bool IsCompleted { get; protected set; }

        public virtual string ProgressToString { get; } = "0";

        protected AchievementsManager _achievementsManager;

        public BaseAchievementTrigger(AchievementsManager achievementsManager, string achId)
        {
            // This is set before any subclass constructor body runs, which is why each subclass
            // returns early on it. For a completed trigger, _achievementsManager stays null.
            IsCompleted = achievementsManager.IsAchievementCompleted(achId);
            Id = achId;

            if (IsCompleted)
            {
                return;
            }

            _achievementsManager = achievementsManager;

            // Runs before the subclass constructor body, so LoadProgress cannot rely on fields
            // that the subclass constructor assigns; _killTreshold, for example, is still 0 at
            // this point.
            LoadProgress(_achievementsManager.AchievementsData);
        }

        protected virtual void Complete()
        {
            if (IsCompleted)
            {
                return;
            }

            // Progress is saved before subscriptions are released and before the flag is set, so
            // the final counter is stored once.
            SaveProgress();
            OnDispose();
            IsCompleted = true;
            Completed?.Invoke(this);
        }

        public void Dispose()
        {
            // A completed trigger has nothing left to release: Complete already ran OnDispose, and
            // one completed at construction never subscribed.
            if (IsCompleted)
            {
                return;
            }

            OnDispose();
        }

        protected virtual void OnDispose()
        {
            // ignored
        }

        public virtual void SaveProgress()
        {
            //ignored
        }

        protected abstract void LoadProgress(AchievementsData data);

        public virtual void OnGameSave(string saveId)
        {
            //ignored
        }

        protected virtual void SetProgress()
        {
            //ignored
        }

        protected virtual void ResetProgress()
        {
            //ignored
        }
    }
}
