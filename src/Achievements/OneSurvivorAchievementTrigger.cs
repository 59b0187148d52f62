/*
 * Counts days on the current map during which exactly one citizen exists, and completes at the
 * sunrise when that count equals the configured threshold. Changes in worker or soldier numbers,
 * and construction itself, recheck the citizen count. Any count other than one resets the streak.
 * Progress is kept per save in OneSurvivorProgress, written under the save id on game save and
 * under the last played map on reset.
 */
using Gameplay.Rebuilding.StateMachine.Signals;
using Gameplay.Signals;
using Gameplay.Units;

namespace Achievements
{
	public sealed class OneSurvivorAchievementTrigger: TimeAchievementTrigger
	{
		public OneSurvivorAchievementTrigger(AchievementsManager achievementsManager, string achId, int gameplayDay)
			: base(achievementsManager, achId, gameplayDay)
		{
			if (IsCompleted)
				return;
			
			_achievementsManager.SignalBus.Subscribe<WorkersAmountChangedSignal>(OnWorkersAmountChanged);
			_achievementsManager.SignalBus.Subscribe<SoldiersAmountChangedSignal>(OnSolidersAmountChanged);
			_achievementsManager.TimeController.AtSunrise += AtSunrise;
			
			// Checks right away, so a streak loaded from the save is dropped if the current
			// citizen count is not one.
			CheckIfIsOneCitizen();
		}
		
		protected override void LoadProgress(AchievementsData data)
		{
			if(!_achievementsManager.IsSaveLoaded)
				return;
			
			data.OneSurvivorProgress.TryGetProgress(SaveHandler.LastMapPlayed, out _achivedDays);
		}

		public override void OnGameSave(string saveId)
		{
			_achievementsManager.AchievementsData.OneSurvivorProgress.AddProgress(saveId, _achivedDays);
		}

		protected override void OnDayChanged(int day)
		{
			// A day counts only while the citizen count is one; otherwise the streak stops growing
			// until a signal resets it.
			if(GetCitizenCount() != 1)
				return;
			
			SetAchivedDays(day);
		}
		
		protected override void OnDispose()
		{
			base.OnDispose();
			
			_achievementsManager.SignalBus.TryUnsubscribe<WorkersAmountChangedSignal>(OnWorkersAmountChanged);
			_achievementsManager.SignalBus.TryUnsubscribe<SoldiersAmountChangedSignal>(OnSolidersAmountChanged);
			_achievementsManager.TimeController.AtSunrise -= AtSunrise;
		}
		
		
		private void AtSunrise()
		{
			if(_achivedDays == _gameplayDayTreshold)
				Complete();
		}
		
		
		
		private void OnWorkersAmountChanged(WorkersAmountChangedSignal signal)
		{
			CheckIfIsOneCitizen();
		}
		private void OnSolidersAmountChanged(SoldiersAmountChangedSignal signal)
		{
			CheckIfIsOneCitizen();
		}
		
		/// <summary>
		/// Reseta o progresso caso a quantidade de habitantes for diferente de 1, caso contrário
		/// a pŕoxima alteração na quantidade não fará correto, aumentando manualmente o progresso.
		/// </summary>
		private void CheckIfIsOneCitizen()
		{
			// Example: with 3 days counted, a second citizen appearing makes the count 2, so the
			// streak returns to 0.
			if (GetCitizenCount() != 1 && _achivedDays > 0)
				ResetProgress();
		}
		
		
		protected override void ResetProgress()
		{
			base.ResetProgress();
			if(!_achievementsManager.IsSaveLoaded)
				return;
			
			_achievementsManager.AchievementsData.OneSurvivorProgress.AddProgress(SaveHandler.LastMapPlayed, _achivedDays);
		}
		
		private int GetCitizenCount()
		{
			return _achievementsManager.CitizensController.Citizens.Count;
		}
	}
}
