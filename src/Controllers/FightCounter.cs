/*
 * Counts how many player squads have the Attack status and publishes the number through
 * OnFightCountChanged. Each squad's status-change event is hooked when the static SquadsController
 * events announce a new squad, and unhooked when the squad is removed. Dispose detaches from those
 * static events.
 */
using System;
using Gameplay.Units;
using Gameplay.Units.Player;
using Zenject;

namespace Controllers
{
    public class FightCounter : IDisposable
    {
        public Action<int> OnFightCountChanged;
        private readonly SquadsController _squadsController;

        public FightCounter(SquadsController squadsController)
        {
            _squadsController = squadsController;
            SquadsController.OnNewSquadSpawned += HandleSquadAdd;
            SquadsController.OnSquadRemoved += HandleSquadRemoved;
        }

        public void Dispose()
        {
            SquadsController.OnNewSquadSpawned -= HandleSquadAdd;
            SquadsController.OnSquadRemoved -= HandleSquadRemoved;
        }

        private void HandleSquadAdd(Group squad) => squad.PlayerGroupStatusHandler.OnGroupStatusChange += UpdateFightCount;

        private void HandleSquadRemoved(Group squad)
        {
            squad.PlayerGroupStatusHandler.OnGroupStatusChange -= UpdateFightCount;
            // A removed squad triggers one last recount. The count comes from
            // _squadsController.Squads, so it reflects whether that list still holds the squad.
            UpdateFightCount(squad);
        }

        private void UpdateFightCount(Group group)
        {
            // The recount is skipped unless the change enters or leaves Attack. A change between
            // two non-Attack statuses raises nothing, while a change from Attack to anything else
            // reports the lower count.
            if (group.PlayerGroupStatusHandler.Status != PlayerGroupStatus.Attack &&
                group.PlayerGroupStatusHandler.PreviousStatus != PlayerGroupStatus.Attack)
                return;

            int attackingSquadsCount = 0;
            foreach (Group squad in _squadsController.Squads)
                if (squad.PlayerGroupStatusHandler.Status == PlayerGroupStatus.Attack)
                    attackingSquadsCount++;

            OnFightCountChanged?.Invoke(attackingSquadsCount);
        }
    }
}
