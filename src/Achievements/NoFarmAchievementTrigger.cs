/*
 * Counts days on the current map during which no farm is finished, and completes at sunrise once
 * that count equals the configured threshold. Each day change adds one day through the base class.
 * A farm structure reaching its Completed state drops the count back to zero. The count is kept
 * per save in FarmProgress: it is written under the save id on game save, and read and reset under
 * the last played map.
 */
using Gameplay.Rebuilding.StateMachine.Signals;

namespace Achievements
{
    public sealed class NoFarmAchievementTrigger: TimeAchievementTrigger
    {
	    public NoFarmAchievementTrigger(AchievementsManager achievementsManager, string achId, int gameplayDay)
		    : base(achievementsManager, achId, gameplayDay)
	    {
		    if (IsCompleted)
			    return;
		    
		    _achievementsManager.SignalBus.Subscribe<StructureStateChangedSignal>(OnStructureStateChanged);
		    _achievementsManager.TimeController.AtSunrise += AtSunrise;
	    }

	    private void AtSunrise()
	    {
		    // Because this is an equality check, completion happens only on a sunrise where the
		    // count is exactly the threshold.
		    if(_achivedDays == _gameplayDayTreshold)
			    Complete();
	    }

	    private void OnStructureStateChanged(StructureStateChangedSignal signal)
	    {
		    var structure = signal.Structure;
		    
		    if(structure.StateMachine.CurrentState.StateType != Gameplay.Rebuilding.StateMachine.StructureStateType.Completed)
			    return;
		    
		    if(structure.Draft == null)
			    return;
		    
		    if(structure.Draft.PlaceableObjectType != PlaceableObjectType.Farm)
			    return;
		    
		    // A count that is already zero has nothing to reset, so no progress write happens.
		    if(_achivedDays == 0)
			    return;
		    
		    ResetProgress();
	    }

	    public override void OnGameSave(string saveId)
	    {
		    _achievementsManager.AchievementsData.FarmProgress.AddProgress(saveId, _achivedDays);
	    }
	    protected override void LoadProgress(AchievementsData data)
	    {
		    if(!_achievementsManager.IsSaveLoaded)
			    return;
		    
		    data.FarmProgress.TryGetProgress(SaveHandler.LastMapPlayed, out _achivedDays);
	    }
	    
	    protected override void ResetProgress()
	    {
		    base.ResetProgress();
		    // The base call has already zeroed the count and saved it under the current save id;
		    // this also records the zero under the last played map.
		    if(!_achievementsManager.IsSaveLoaded)
			    return;
		    
		    _achievementsManager.AchievementsData.FarmProgress.AddProgress(SaveHandler.LastMapPlayed, _achivedDays);
	    }

	    protected override void OnDayChanged(int day)
	    {
		    SetAchivedDays(day);
	    }

	    protected override void OnDispose()
	    {
		    base.OnDispose();
		    
		    _achievementsManager.SignalBus.TryUnsubscribe<StructureStateChangedSignal>(OnStructureStateChanged);
		    _achievementsManager.TimeController.AtSunrise -= AtSunrise;
	    }
    }
    }
