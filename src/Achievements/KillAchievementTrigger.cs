/*
 * Shared counting for kill achievements. Subclasses filter CharacterDyingSignal and call
 * SetProgress for qualifying deaths. Counters are saved every _updateProgressRate kills rather
 * than on each kill, and the manager's quit handler saves whatever is left over.
 */
using Gameplay.Signals;
using Gameplay.Units;
using UnityEngine;
using Zenject;

namespace Achievements
{
    public abstract class KillAchievementTrigger : BaseAchievementTrigger
    {
        public override string ProgressToString
        {
            get { return $"{_killCounter}/{_killTreshold}"; }
        }

        //check comments in SetProgress()
        protected int _updateProgressRate = 10;

        protected readonly int _killTreshold;
        protected int _killCounter;

        protected SignalBus _signalBus;

        public KillAchievementTrigger(AchievementsManager achievementsManager, string achId,
            int killAmount) : base(achievementsManager, achId)
        {
            if (IsCompleted)
            {
                return;
            }

            // The subscription is made only for incomplete triggers; OnDispose removes it.
            _achievementsManager.SignalBus.Subscribe<CharacterDyingSignal>(OnCharacterDeath);
            _killTreshold = killAmount;
        }

        protected override void SetProgress()
        {
            _killCounter++;

            // With a target of 100 and a rate of 5, kills 5, 10 through 95 are saved and the
            // hundredth kill completes.
            if (_killCounter == _killTreshold)
            {
                Complete();
                _killCounter = 0;
                return;
            }

            // This rate allows us to prevent triggering SaveProgress() on each kill
            if (_killCounter % _updateProgressRate != 0)
            {
                // Kills between multiples of the rate stay in memory until the next multiple, or
                // until SaveAchievementsData runs on quit.
                return;
            }

            LogPrinter.PrintLogEditorOrDevBuild($"<b>{Id}</b> Infected killed: {ProgressToString}", AchievementsManager.LogPrefix);
            SaveProgress();
        }

        protected override void OnDispose()
        {
            _achievementsManager.SignalBus.TryUnsubscribe<CharacterDyingSignal>(OnCharacterDeath);
        }

        protected abstract void OnCharacterDeath(CharacterDyingSignal signal);
    }
}
