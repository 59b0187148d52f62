/*
 * Base for day-counting achievements. Unless already completed, it hooks the subclass's
 * OnDayChanged to the time controller and keeps the threshold. It also holds the running count and
 * shows progress as count/threshold.
 */
namespace Achievements
{
	public abstract class TimeAchievementTrigger : BaseAchievementTrigger
	{
		protected readonly int _gameplayDayTreshold;
		protected int _achivedDays = 0;
		
		protected abstract void OnDayChanged(int day);
		
		public override string ProgressToString => string.Format("{0}/{1}", _achivedDays, _gameplayDayTreshold);

		public TimeAchievementTrigger(AchievementsManager achievementsManager, string achId, int gameplayDay) : base (achievementsManager, achId)
		{
			if (IsCompleted)
				return;
			
			_gameplayDayTreshold = gameplayDay;
			_achievementsManager.TimeController.OnDayChanged += OnDayChanged;
		}
		
		
		protected virtual void SetAchivedDays(int day)
		{
			// Each change to a positive day adds exactly one, whatever the day number.
			if (day > 0)
				_achivedDays++;
		}
		
		protected override void OnDispose()
		{
			base.OnDispose();
			_achievementsManager.TimeController.OnDayChanged -= OnDayChanged;
		}

		protected override void ResetProgress()
		{
			_achivedDays = 0;

			// After zeroing, the subclass's OnGameSave stores the zero under the current save id.
			if(_achievementsManager.IsSaveLoaded)
				OnGameSave(_achievementsManager.CurrentSaveId);
		}
		
	}
}
