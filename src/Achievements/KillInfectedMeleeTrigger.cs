/*
 * Counts non-silent deaths of infected characters whose attacker held a melee weapon. It completes
 * at the target (100 here) and saves every 5 kills under the Steam stat "achiv_stat_melee".
 */
using Gameplay.Signals;
using Gameplay.Units;

namespace Achievements
{
    public class KillInfectedMeleeTrigger : KillAchievementTrigger
    {
        public KillInfectedMeleeTrigger(AchievementsManager achievementsManager, string achId,
            int killAmount) : base(achievementsManager, achId, killAmount)
        {
            if (IsCompleted)
            {
                return;
            }

            // Saves every 5 kills instead of 10; the counter was already loaded by the base
            // constructor.
            _updateProgressRate = 5;
        }

        protected override void LoadProgress(AchievementsData data)
        {
            // Called from the base constructor; the counter becomes 0 without a handler.
            _achievementsManager.GetAchievementStat("achiv_stat_melee",
                out _killCounter);
        }

        public override void SaveProgress()
        {
            _achievementsManager.SetAchievementStat("achiv_stat_melee",
                _killCounter);
        }

        protected override void OnCharacterDeath(CharacterDyingSignal signal)
        {
            if (IsCompleted)
            {
                return;
            }

            if (signal.Silent)
            {
                return;
            }

            if (signal.Character.Type != CharacterType.Infected)
            {
                return;
            }

            // A death with no recorded attacker earns no credit.
            if (signal.Character.AttackedBy == null)
            {
                return;
            }

            // Only the attacker's current weapon decides whether a kill counts as melee.
            if (!signal.Character.AttackedBy.Weapon.IsMeleeWeapon())
            {
                return;
            }

            SetProgress();
        }
    }
}
