/*
 * Counts non-silent deaths of infected characters whose last damage reason was a vehicle. It
 * completes at the target (100 here) and saves every 5 kills under the Steam stat
 * "achiv_stat_car".
 */
using Gameplay.Signals;
using Gameplay.Units;

namespace Achievements
{
    public class KillInfectedCarTrigger : KillAchievementTrigger
    {
        public KillInfectedCarTrigger(AchievementsManager achievementsManager, string achId,
            int killAmount) : base(achievementsManager, achId, killAmount)
        {
            if (IsCompleted)
            {
                return;
            }

            // Overrides the base rate of 10. This runs after the base constructor, so LoadProgress
            // has already filled the counter.
            _updateProgressRate = 5;
        }

        protected override void OnCharacterDeath(CharacterDyingSignal signal)
        {
            // Keeps counting from continuing if a signal arrives after completion.
            if (IsCompleted)
            {
                return;
            }

            // Silent deaths earn no credit.
            if (signal.Silent)
            {
                return;
            }

            if (signal.Character.Type != CharacterType.Infected)
            {
                return;
            }

            // Only deaths whose last HP subtraction came from a vehicle count.
            if (signal.Character.Health.LastDeathReason != SubtractionHpReason.Vehicle)
            {
                return;
            }

            SetProgress();
        }

        protected override void LoadProgress(AchievementsData data)
        {
            // Runs from the base constructor; it returns 0 when no handler exists.
            _achievementsManager.GetAchievementStat("achiv_stat_car",
                out _killCounter);
        }

        public override void SaveProgress()
        {
            _achievementsManager.SetAchievementStat("achiv_stat_car",
                _killCounter);
        }
    }
}
