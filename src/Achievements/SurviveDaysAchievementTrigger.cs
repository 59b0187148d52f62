/*
 * Counts every day change on the current map and completes at the sunrise when the count equals
 * the configured day threshold. Progress is kept per save in DaysProgress, written under the save
 * id on game save, and read and reset under the last played map once a save is loaded.
 */
using UnityEngine;

namespace Achievements
{
	public class SurviveDaysAchievementTrigger : TimeAchievementTrigger
	{
		public SurviveDaysAchievementTrigger(AchievementsManager achievementsManager, string achId, int gameplayDay) 
			: base(achievementsManager, achId, gameplayDay)
		{
			if (IsCompleted)
				return;
			
			_achievementsManager.TimeController.AtSunrise += AtSunrise;
		}
		
		
		private void AtSunrise()
		{
			if(_achivedDays == _gameplayDayTreshold)
				Complete();
		}
		
		
		public override void OnGameSave(string saveId)
		{
			_achievementsManager.AchievementsData.DaysProgress.AddProgress(saveId, _achivedDays);
		}
		
		protected override void LoadProgress(AchievementsData data)
		{
			// When no save is loaded, the count keeps its initial zero.
			if(!_achievementsManager.IsSaveLoaded)
				return;
			
			data.DaysProgress.TryGetProgress(SaveHandler.LastMapPlayed, out _achivedDays);
		}
		
		protected override void ResetProgress()
		{
			base.ResetProgress();
			if(!_achievementsManager.IsSaveLoaded)
				return;
			
			_achievementsManager.AchievementsData.DaysProgress.AddProgress(SaveHandler.LastMapPlayed, _achivedDays);
		}
		
		protected override void OnDayChanged(int day)
		{
			SetAchivedDays(day);
		}
		
		protected override void OnDispose()
		{
			base.OnDispose();
			_achievementsManager.TimeController.AtSunrise -= AtSunrise;
		}
	}
}
