/*
 * Counts deaths of infected characters toward a kill achievement. The running count is loaded from
 * and saved to the "achiv_stat_kill" achievement stat, not the passed save data.
 */
using Gameplay.Signals;
using Gameplay.Units;

namespace Achievements
{
	public class KillInfectedTrigger : KillAchievementTrigger
	{
		public KillInfectedTrigger(AchievementsManager achievementsManager, string achId, int killAmount) 
			: base(achievementsManager, achId, killAmount)
		{

		}

		protected override void LoadProgress(AchievementsData data)
		{
			_achievementsManager.GetAchievementStat("achiv_stat_kill", out _killCounter);
		}

		public override void SaveProgress()
		{
			_achievementsManager.SetAchievementStat("achiv_stat_kill", _killCounter);
		}

		protected override void OnCharacterDeath(CharacterDyingSignal signal)
		{
			if (IsCompleted)
				return;

			// Deaths flagged as silent never add to the count.
			if (signal.Silent)
				return;

			if (signal.Character.Type != CharacterType.Infected)
				return;

			SetProgress();
		}
	}
}
