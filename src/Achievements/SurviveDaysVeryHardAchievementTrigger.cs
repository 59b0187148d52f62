/*
 * Counts surviving days only on VeryHard difficulty and completes at the sunrise when the count
 * equals the threshold. The count lives in the "achiv_stat_days_veryHard" achievement stat rather
 * than per-save data. _progressDay remembers the last stored value, so the stat is written only
 * when the count grows.
 */
using GameCustomization;
using UnityEngine;

namespace Achievements
{
	public class SurviveDaysVeryHardAchievementTrigger : TimeAchievementTrigger
	{
		private int _progressDay;
		
		private bool _isVeryHardDiff;

		public override string ProgressToString => string.Format("{0}/{1}", _achivedDays, _gameplayDayTreshold);

		public SurviveDaysVeryHardAchievementTrigger(AchievementsManager achievementsManager, string achId, int gameplayDay) 
			: base(achievementsManager, achId, gameplayDay)
		{
			
			if (IsCompleted)
				return;

			DifficultyLevelCalculator.DifficultyLevel difficultyLevel = _achievementsManager.GameCustomize.DifficultyLevel;
			_isVeryHardDiff = difficultyLevel == DifficultyLevelCalculator.DifficultyLevel.VeryHard;
			// On other difficulties nothing subscribes to sunrise and OnDayChanged returns early,
			// so the count never moves.
			if(!_isVeryHardDiff)
				return;
				
			_achievementsManager.TimeController.AtSunrise += AtSunrise;
		}
		
		
		protected override void LoadProgress(AchievementsData data)
		{
			
			_achievementsManager.GetAchievementStat("achiv_stat_days_veryHard", out _achivedDays);
			_progressDay = _achivedDays;
		}
		
		public override void SaveProgress()
		{
			base.SaveProgress();
			_achievementsManager.SetAchievementStat("achiv_stat_days_veryHard", _achivedDays);
		}
		
		private void AtSunrise()
		{
			if(_achivedDays == _gameplayDayTreshold)
				Complete();
		}
		
		protected override void OnDayChanged(int day)
		{
			if(!_isVeryHardDiff)
				return;
			
			SetAchivedDays(day);
		}
		
		protected override void SetAchivedDays(int day)
		{
			base.SetAchivedDays(day);
			// Example: with 4 already stored, the next day change makes 5, which exceeds 4, so 5
			// is saved and becomes the new mark.
			if (_achivedDays > _progressDay)
			{
				SaveProgress();
				_progressDay = _achivedDays;
			}
		}
		
		protected override void OnDispose()
		{
			base.OnDispose();
			_achievementsManager.TimeController.AtSunrise -= AtSunrise;
		}
	}
}
