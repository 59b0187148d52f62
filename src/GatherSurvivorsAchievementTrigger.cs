/*
 * Completes an achievement once the combined count of workers and soldiers reaches a threshold.
 * Both unit-count signals lead to CheckGatheredAmount, which calls SetProgress only when the count
 * exceeds the highest value recorded so far. The counter is stored per save in OnGameSave and
 * restored in LoadProgress. OnDispose removes the subscriptions.
 */
using Achievements;
using Gameplay.Units;
using Gameplay.Units.Player.Workers;
using System;
using Zenject;
using SignalBus = Zenject.SignalBus;

public class GatherSurvivorsAchievementTrigger : BaseAchievementTrigger
{
    private readonly int _gatherAmountTreshold;
    private int _gatheredCounter;

    public override string ProgressToString => $"{_gatheredCounter}/{_gatherAmountTreshold}";

    public GatherSurvivorsAchievementTrigger(AchievementsManager achievementsManager, string achId, int survivorsAmount)
        : base(achievementsManager, achId)
    {
        // An already completed trigger returns before the threshold is stored or signals are
        // subscribed, so its threshold stays 0 and it never updates.
        if (IsCompleted)
        {
            return;
        }

        _gatherAmountTreshold = survivorsAmount;
        _achievementsManager.SignalBus.Subscribe<Gameplay.Signals.WorkersAmountChangedSignal>(OnWorkersAmountChanged);
        _achievementsManager.SignalBus.Subscribe<Gameplay.Signals.SoldiersAmountChangedSignal>(OnSolidersAmountChanged);
    }

    private void OnWorkersAmountChanged(Gameplay.Signals.WorkersAmountChangedSignal signal)
    {
        CheckGatheredAmount();
    }

    private void OnSolidersAmountChanged(Gameplay.Signals.SoldiersAmountChangedSignal signal)
    {
        CheckGatheredAmount();
    }

    private void CheckGatheredAmount()
    {
        var citizensAmount = GetCitizensAmount();
        // A count of zero is ignored, so an empty roster never lowers the recorded counter.
        if (citizensAmount == 0)
        {
            return;
        }

        // With the counter at 12, a count of 10 exits here, while a count of 15 reaches
        // SetProgress, which records 15.
        if (citizensAmount <= _gatheredCounter)
        {
            return;
        }

        SetProgress();
    }

    public override void OnGameSave(string saveId)
    {
        _achievementsManager.AchievementsData.SurvivorsProgress.AddProgress(saveId, _gatheredCounter);
    }

    protected override void LoadProgress(AchievementsData data)
    {
        var currentCitizensAmount = GetCitizensAmount();
        // A loaded game resumes the counter saved for the last map. A new game, or a save without
        // an entry, starts from the current count.
        if (_achievementsManager.IsSaveLoaded)
        {
            if(!data.SurvivorsProgress.TryGetProgress(SaveHandler.LastMapPlayed, out _gatheredCounter))
            {
                _gatheredCounter = currentCitizensAmount;
            }
        }
        else
        {
            _gatheredCounter = currentCitizensAmount;
			
        }

        CheckGatheredAmount();
    }

    protected override void SetProgress()
    {
        _gatheredCounter = GetCitizensAmount();
        LogPrinter.PrintLogEditorOrDevBuild($"{Id} citizens gathered: {_gatheredCounter}", "[Achievements] ", null, false);

        if(_gatheredCounter == 0)
        {
            return;
        }

        // With a threshold of 1000, a count of 1000 or more completes the achievement.
        if (_gatheredCounter >= _gatherAmountTreshold)
        {
            Complete();
        }
    }

    private int GetCitizensAmount()
    {
        return WorkersController.WorkersCount + SquadsController.SoldiersCount;
    }

    protected override void OnDispose()
    {
        base.OnDispose();

        // TryUnsubscribe is used because the constructor skips subscribing when the achievement
        // was already complete.
        _achievementsManager.SignalBus.TryUnsubscribe<Gameplay.Signals.WorkersAmountChangedSignal>(OnWorkersAmountChanged);
        _achievementsManager.SignalBus.TryUnsubscribe<Gameplay.Signals.SoldiersAmountChangedSignal>(OnSolidersAmountChanged);
    }
}
