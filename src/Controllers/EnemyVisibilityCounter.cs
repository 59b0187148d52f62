/*
 * Tracks how many hostile groups the player can currently see and reports the count through
 * OnVisibleEnemiesCountChanged. A group enters the list when a GroupBecameViableSignal arrives on
 * the signal bus and its affiliation toward the Player fraction is Hostile. It leaves when it
 * fires OnBecomeInvisible or OnEmpty. Dispose must run to stop listening to the bus.
 */
using System;
using System.Collections.Generic;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Interfaces;
using Zenject;

namespace Controllers
{
    public class EnemyVisibilityCounter : IDisposable
    {
        public Action<int> OnVisibleEnemiesCountChanged;
        private readonly SignalBus _signalBus;
        private readonly List<Group> _visibleEnemies = new List<Group>();

        public EnemyVisibilityCounter(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<GroupBecameViableSignal>(HandleGroupBecameVisible);
        }

        public void Dispose() => _signalBus.Unsubscribe<GroupBecameViableSignal>(HandleGroupBecameVisible);

        private void HandleGroupBecameVisible(GroupBecameViableSignal signal)
        {
            // Only hostile groups that are concrete Group instances are counted. Neutral or
            // friendly groups, and other IGroup implementations, are ignored.
            if (signal.Group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile)
                if (signal.Group is Group enemy)
                    AddEnemy(enemy);
        }

        private void AddEnemy(Group enemy)
        {
            // Both events lead to RemoveEnemy, which unhooks both handlers, so whichever event
            // fires first removes the group. A group signalled twice is added and counted twice.
            enemy.OnBecomeInvisible += RemoveEnemy;
            enemy.OnEmpty += RemoveEnemy;
            _visibleEnemies.Add(enemy);
            HandleVisibilityChanged();
        }

        private void RemoveEnemy(IGroup g)
        {
            if (g is not Group enemy) return;
            enemy.OnBecomeInvisible -= RemoveEnemy;
            enemy.OnEmpty -= RemoveEnemy;
            _visibleEnemies.Remove(enemy);
            HandleVisibilityChanged();
        }

        private void HandleVisibilityChanged() => OnVisibleEnemiesCountChanged?.Invoke(_visibleEnemies.Count);
    }
}
