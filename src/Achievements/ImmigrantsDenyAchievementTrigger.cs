/*
 * Counts groups denied through ImmigrantsController.GroupDennied and completes when the count
 * reaches the target (10 here). The counter is kept in the Steam stat
 * "achiv_stat_deny_immigrants", read at construction and written after each denial that does not
 * complete the achievement.
 */
using Gameplay.Units;
using UnityEngine;

namespace Achievements
{
    public class ImmigrantsDenyAchievementTrigger : BaseAchievementTrigger
    {
        /// <summary>
        /// Left at 0 for an already-completed trigger, since the constructor returns first.
        /// </summary>
        protected readonly int _amountToDeny;
        private int _deniedCounter;

        public override string ProgressToString
        {
            get { return $"{_deniedCounter}/{_amountToDeny}"; }
        }

        public ImmigrantsDenyAchievementTrigger(AchievementsManager achievementsManager, string achId,
            int immigrantsCount) : base(achievementsManager, achId)
        {
            if (IsCompleted)
            {
                return;
            }

            _amountToDeny = immigrantsCount;

            _achievementsManager.ImmigrantsController.GroupDennied += OnGroupDennied;
        }

        private void OnGroupDennied(Group group)
        {
            SetProgress();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _achievementsManager.ImmigrantsController.GroupDennied -= OnGroupDennied;
        }

        protected override void SetProgress()
        {
            _deniedCounter++;

            // The tenth denial completes when the target is 10. The zeroing that follows does not
            // reach the stored stat, because Complete saved the counter before it.
            if (_deniedCounter == _amountToDeny)
            {
                Complete();
                _deniedCounter = 0;
                return;
            }

            SaveProgress();
        }

        protected override void LoadProgress(AchievementsData data)
        {
            // Called from the base constructor; it yields 0 without a handler or a readable stat.
            _achievementsManager.GetAchievementStat("achiv_stat_deny_immigrants",
                out _deniedCounter);
        }

        public override void SaveProgress()
        {
            // Pushes the counter to Steam and stores it on every call.
            _achievementsManager.SetAchievementStat("achiv_stat_deny_immigrants",
                _deniedCounter);
        }
    }
}
