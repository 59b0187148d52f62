/*
 * Counts groups accepted through ImmigrantsController.GroupAccepted and completes when the count
 * reaches the target (10 here). The counter lives in the Steam stat
 * "achiv_stat_accept_immigrants": it is read at construction and written after every acceptance
 * that does not complete the achievement.
 */
using Gameplay.Units;
using UnityEngine;

namespace Achievements
{
    public class ImmigrantsAcceptAchievementTrigger : BaseAchievementTrigger
    {
        /// <summary>
        /// Stays 0 for a trigger that was already completed, because the constructor returns before
        /// assigning it.
        /// </summary>
        protected readonly int _amountToAccept;
        private int _acceptedCounter;

        public override string ProgressToString
        {
            get { return $"{_acceptedCounter}/{_amountToAccept}"; }
        }

        public ImmigrantsAcceptAchievementTrigger(AchievementsManager achievementsManager, string achId,
            int immigrantsCount) : base(achievementsManager, achId)
        {
            if (IsCompleted)
            {
                return;
            }
            
            _amountToAccept = immigrantsCount;
            
            _achievementsManager.ImmigrantsController.GroupAccepted += OnGroupAccepted;
        }
        
        private void OnGroupAccepted(Group group)
        {
            SetProgress();
        }
        
        protected override void OnDispose()
        {
            base.OnDispose();
            _achievementsManager.ImmigrantsController.GroupAccepted -= OnGroupAccepted;
        }
        
        protected override void SetProgress()
        {
            _acceptedCounter++;
            
            // With a target of 10, the tenth acceptance completes. Complete has already stored the
            // counter through SaveProgress, so the reset to 0 afterwards is in memory only.
            if (_acceptedCounter == _amountToAccept)
            {
                Complete();
                _acceptedCounter = 0;
                return;
            }
            
            SaveProgress();
        }
        
        protected override void LoadProgress(AchievementsData data)
        {
            // Runs from the base constructor. The value is 0 when there is no handler or Steam
            // cannot read the stat.
            _achievementsManager.GetAchievementStat("achiv_stat_accept_immigrants", out _acceptedCounter);
        }
        
        public override void SaveProgress()
        {
            // Each call stores stats immediately, because SetStatInt on the Steam handler calls
            // StoreStats.
            _achievementsManager.SetAchievementStat("achiv_stat_accept_immigrants", _acceptedCounter);
        }
    }
}
